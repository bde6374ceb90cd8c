/*
 * Horizontal alignment choices for text: left, centred or right, with left as the default zero
 * value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input.Touch;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;


namespace RENNONEX.Core.UI
{
    public enum TextAlignment
    {
        taLeft,
        taCenter,
        taRight
    }
}
