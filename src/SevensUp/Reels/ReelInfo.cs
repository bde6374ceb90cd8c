using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SevensUp.Reels
{
    /// <summary>
    /// Shared reel layout values; every field is static and writable, so one change affects every
    /// reader.
    /// </summary>
    public class ReelInfo
    {
        /// <summary>
        /// Instances hold no state, since every member is static.
        /// </summary>
        public ReelInfo()
        {
        }

        /// <summary>
        /// Reel width
        /// </summary>
        public static int Width = 472;

        /// <summary>
        /// Reel height
        /// </summary>
        public static int Height = 282;

        /// <summary>
        /// Number of reels in the set
        /// </summary>
        public static int ReelCount = 1;

        /// <summary>
        /// Set offset
        /// </summary>
        public static Vector2 ReelOffset = new Vector2(0f, 0f);
    }
}
