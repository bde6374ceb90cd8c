// Replaces the runtime library of the XNA SpriteSheet sample (SpriteSheetRuntime), which can't be had:
// a sheet is one texture plus the source rectangle of each sprite, by index.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime
{
    public class SpriteSheet
    {
        Texture2D texture;
        List<Rectangle> spriteRectangles;

        internal SpriteSheet(Texture2D texture, List<Rectangle> spriteRectangles)
        {
            this.texture = texture;
            this.spriteRectangles = spriteRectangles;
        }

        /// <summary>
        /// The single texture holding all the sprites.
        /// </summary>
        public Texture2D Texture
        {
            get { return texture; }
        }

        /// <summary>
        /// Where the sprite of the given index lies in the texture.
        /// </summary>
        public Rectangle SourceRectangle(int spriteIndex)
        {
            return spriteRectangles[spriteIndex];
        }
    }
}
