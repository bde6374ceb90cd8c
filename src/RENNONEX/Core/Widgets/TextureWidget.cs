/*
 * Draws a whole texture as a widget, either at Position or stretched over the manager's
 * ScreenRect. LoadContent loads the texture named by TextureName and records its pixel size in
 * Width and Height, which stay the texture size even when FullScreen stretches the drawing.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using RENNONEX.Core.Interfaces;
using SpriteSheetRuntime;
using RENNONEX.Core.SpriteBatchExt;


namespace RENNONEX.Core.Widgets
{
    /// <summary>
    /// Class for Widget with Texture only
    /// </summary>
    public class TextureWidget : Widget
    {
        private Texture2D texture;
        private Vector2 position;
        
        public string TextureName;
        
        public int Width;
        public int Height;

        public override Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public bool BatchDraw = true;
        public bool FullScreen = false;
        

        public TextureWidget(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {        
        }


        public override void LoadContent(ContentManager content)
        {            
            // CanLoadContent lets loading through unless ManualLoading is set, in which case only
            // the BeginManualLoading/EndManualLoading window of ManualLoadContent loads.
            if (CanLoadContent)
            {
                texture = content.Load<Texture2D>(TextureName);
                Width = texture.Width;
                Height = texture.Height;
            }            
        }

        public override void UnLoadContent()
        {
            texture = null;
            base.UnLoadContent();
        }

        /// <summary>
        /// Both branches tint with FadeColor, whose four channels all equal the transition
        /// position, so the texture fades in premultiplied form; with BatchDraw false an open batch
        /// is expected.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {            
            if (BatchDraw)
                spriteBatch.Begin();

            try
            {
                if (FullScreen)
                {
                    spriteBatch.Draw(texture, manager.ScreenRect, FadeColor);
                }
                else
                {
                    spriteBatch.Draw(texture, Position, FadeColor);
                }
            }
            finally
            {
                if (BatchDraw)
                    spriteBatch.End();
            }
        }
    }
}
