/*
 * Records which button the player picked, with None meaning no choice. Rot and Schwarz reuse the
 * names from CardColor, but their numbers are one higher.
 */
using RENNONEX.Core.Widgets;
using RENNONEX.Core.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input.Touch;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;
using RENNONEX.Core;
using RENNONEX.Core.Interfaces;
using RENNONEX.Objects;
using RENNONEX.Core.Objects;
using Microsoft.Xna.Framework.Media;
using RENNONEX.Core.Animation;
namespace RENNONEX.Objects
{
    public enum SelectedButton
    {
        None,
        Rot,
        Schwarz
    }
}
