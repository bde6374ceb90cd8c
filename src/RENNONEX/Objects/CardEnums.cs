/*
 * Declares the card enums: colour, frame, game outcome and type.
 */
using RENNONEX.Core.Widgets;
using RENNONEX.Core.UI;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RENNONEX.Objects
{
    /// <summary>
    /// Kartenfarbe
    /// </summary>
    public enum CardColor
    {
        Rot,
        Schwarz
    }

    public enum CardFrame
    {
        DeckRot,
        DeckBlau,
        Kreuz,
        Pick,
        Herz,
        Karo
    }

    public enum CardGameState
    {
        Normal,
        Won,
        Lost
    }

    public enum CardType
    {
        /// <summary>
        /// Starting at 2 means 0, the default value of any enum, matches no CardType member.
        /// </summary>
        Kreuz = 2, //SpriteIndex; CardType
        Pick = 3,
        Herz = 4,
        Karo = 5
    }
}
