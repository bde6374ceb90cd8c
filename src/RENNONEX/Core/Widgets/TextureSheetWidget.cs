/*
 * Draws one source rectangle of a sprite sheet as a widget. LoadContent loads the sheet named by
 * SheetName and copies the size of the rectangle at SheetIndex into Width and Height. Draw then
 * renders that rectangle at Position, tinted by the base fade colour, so SheetName and SheetIndex
 * must be set before loading.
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
    public class TextureSheetWidget : Widget
    {
        private SpriteSheet sheet;
        private Vector2 position;

        public string SheetName;
        public int SheetIndex;
        public int Width;
        public int Height;

        public override Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public bool BatchDraw = true;
        
        public TextureSheetWidget(IWidgetManager manager, IWidget parent) : base(manager, parent)
        {
            // nop
        }


        public override void LoadContent(ContentManager content)
        {
            if (CanLoadContent)
            {
                sheet = content.Load<SpriteSheet>(SheetName);
                Width = sheet.SourceRectangle(SheetIndex).Width;
                Height = sheet.SourceRectangle(SheetIndex).Height;
            }
        }

        public override void UnLoadContent()
        {
            sheet = null;
            base.UnLoadContent();
        }

        /// <summary>
        /// With BatchDraw false the caller must already have begun the batch; the finally block
        /// ends the batch only when this method began it, even if drawing throws.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            if (BatchDraw)
                spriteBatch.Begin();

            try
            {
                spriteBatch.Draw(sheet.Texture, Position, sheet.SourceRectangle(SheetIndex), FadeColor);
            }
            finally
            {
                if(BatchDraw)
                    spriteBatch.End();
            }
        }
    }
}
