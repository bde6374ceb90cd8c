/*
 * Draws a list of text lines with a font loaded by name at load time, either one row per line or
 * all joined into one row, tinted by TextColor and faded with the widget's alpha. FontName has to
 * be set before LoadContent, because DoLoadContent reads it only then.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;

namespace RENNONEX.Core.UI2
{
    /// <summary>
    /// A text label; TopLeft is the anchor the Alignment refers to.
    /// With Multiline each of the Lines gets its own row, else they are drawn in one row.
    /// </summary>
    public class SimpleText : Widget2
    {
        private SpriteFont font;

        public string FontName { get; set; }
        public RENNONEX.Core.UI.TextAlignment Alignment { get; set; }
        public Color TextColor { get; set; }
        public float Spacing { get; set; }
        public string[] Lines { get; set; }
        public bool Multiline { get; set; }

        public SimpleText(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
            FontName = "";
            TextColor = Color.White;
            // An empty array, not null, so a draw before any text is set has no rows in multiline
            // mode and draws an empty joined string otherwise.
            Lines = new string[0];
        }

        protected override void DoLoadContent(ContentManager content)
        {
            font = content.Load<SpriteFont>(FontName);
        }

        public override void UnLoadContent()
        {
            // Drawing can't reach a null font here: the base UnLoadContent clears isLoaded, and
            // Widget2.Draw then skips DoDraw.
            font = null;
            base.UnLoadContent();
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            // ContentManager hands the same SpriteFont instance to every load of the same asset
            // name, so Spacing is set again on each draw instead of once at load.
            font.Spacing = Spacing;
            // Color times a float scales all four channels, so the alpha fades the text. For
            // example, color.A 128 gives a factor of about 0.5, and white becomes about
            // (128,128,128,128).
            Color textColor = TextColor * (color.A / 255.0f);

            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                if (Multiline)
                {
                    // Each row keeps Position's x and the same Alignment and moves down by whole
                    // line spacings. With LineSpacing 30, Lines[2] is drawn 60 pixels below
                    // Position.
                    for (int i = 0; i < Lines.Length; i++)
                        TextHelper.DrawText(spriteBatch, font, Lines[i], Position + new Vector2(0, i * font.LineSpacing), Alignment, 1.0f, textColor);
                }
                else
                {
                    // The lines are joined with one space, so { "a", "b" } is drawn as "a b".
                    TextHelper.DrawText(spriteBatch, font, String.Join(" ", Lines), Position, Alignment, 1.0f, textColor);
                }
            }
            finally
            {
                // End runs in finally so the batch is closed even when drawing throws; otherwise
                // the next Begin on this SpriteBatch would fail.
                spriteBatch.End();
            }
        }
    }
}
