/*
 * Full-screen black overlay that darkens whatever lies behind a menu dialog. Its strength is
 * Opacity times the base transition position, which MenuManager drives with fade-in and fade-out
 * transitions.
 */
using RENNONEX.Core.Widgets;
using RENNONEX.Core.Interfaces;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using RENNONEX.Core.SpriteBatchExt;

namespace RENNONEX.Menu
{
    class MenuLight : Widget2
    {
        private Texture2D texture;

        public float Opacity = 0.7f;

        public MenuLight(IWidgetManager manager, IWidget parent)
            : base(manager, parent)
        { }

        protected override void DoLoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>("Core/Textures/blank");
        }

        public override void UnLoadContent()
        {
            texture = null;

            base.UnLoadContent();
        }

        protected override void DoDraw(SpriteBatch spriteBatch, Color color)
        {
            SpriteBatchExtension.Begin(spriteBatch);
            try
            {
                // The blank texture is stretched over the screen rectangle; with the default 0.7
                // and a finished fade-in, the screen is covered by black at 70 percent.
                spriteBatch.Draw(texture, manager.ScreenRect, Color.Black * Opacity * transitionPosition);
            }
            finally
            {
                spriteBatch.End();
            }
        }
    }
}
