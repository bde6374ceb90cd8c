/*
 * Turns a 1-based line number into a screen point: a fixed table entry plus the shared reel
 * offset.
 */
using Microsoft.Xna.Framework;
using RENNONEX.Core.Widgets;

namespace SevensUp.Reels
{
    internal class LinePositions
    {
        public static Vector2 Position(int line)
        {
            return lineCoords[line-1] + ReelInfo.ReelOffset;
        }


        private static Vector2[] lineCoords = new Vector2[]
        {
            new Vector2(37, 324),
            new Vector2(37, 138),
            new Vector2(37, 512),
            new Vector2(37, 61),
            new Vector2(37, 146),
            new Vector2(37, 100),
            new Vector2(37, 100),
            new Vector2(37, 191),
            new Vector2(37, 363),
            new Vector2(37, 176),
        };
    }
}
