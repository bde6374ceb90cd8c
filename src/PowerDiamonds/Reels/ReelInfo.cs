/*
 * Shared static layout values: the pixel size of one symbol cell, a count that VirtualReel uses as
 * its number of visible rows, and an offset.
 */
#region Using Statements

using Microsoft.Xna.Framework;
#endregion

namespace PowerDiamonds.Reels
{
	public class ReelInfo
	{
        //=====================================================================
        // Cell height & width
        //=====================================================================

        public static int Width = 222;
        /// <summary>
        /// VirtualReel uses Height as the pixel step between strip positions.
        /// </summary>
        public static int Height = 188;

        //=====================================================================
        // Reels
        //=====================================================================

        public static int ReelCount = 3;
        public static Vector2 ReelOffset = new Vector2(72, 23); 
	}
}
