// Replaces the content reader of the XNA SpriteSheet sample runtime (SpriteSheetRuntime): the .xnb files
// name it as "SpriteSheetRuntime.SpriteSheetReader, PowerDiamonds" and hold the texture, then the list of
// sprite rectangles.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime
{
    public class SpriteSheetReader : ContentTypeReader<SpriteSheet>
    {
        protected override SpriteSheet Read(ContentReader input, SpriteSheet existingInstance)
        {
            Texture2D texture = input.ReadObject<Texture2D>();
            List<Rectangle> spriteRectangles = input.ReadObject<List<Rectangle>>();

            return new SpriteSheet(texture, spriteRectangles);
        }
    }
}
