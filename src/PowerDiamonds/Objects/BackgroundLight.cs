/*
 * Darkens the whole screen with a black rectangle whose alpha is Opacity times the widget's
 * transition position, so the shade fades with the widget's transition. It loads a blank texture,
 * stretches it over manager.ScreenRect inside its own Begin/End pair, and drops the texture
 * reference on unload.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNONEX.Core;
using RENNONEX.Core.Interfaces;
using RENNONEX.Core.SpriteBatchExt;
using RENNONEX.Core.Widgets;


namespace PowerDiamonds.Objects
{
    public class BackgroundLight : Widget
    {
        public float Opacity = 0.6f;
        private Texture2D texture;

        public BackgroundLight(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        {
        }

        public override void LoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>("Core/Textures/blank");
        }

        public override void UnLoadContent()
        {
            texture = null;

            base.UnLoadContent();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                // For example, Opacity 0.6 at transitionPosition 0.5 gives black at 0.3 alpha.
                spriteBatch.Draw(texture, manager.ScreenRect, Color.Black * Opacity * transitionPosition);
            }
            finally
            {
                spriteBatch.End();
            }
        }
    }
}
