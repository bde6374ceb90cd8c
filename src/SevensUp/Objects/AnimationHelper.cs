/*
 * Static lookup tables that translate slot animation types and symbols into asset names, frame
 * counts and animation types. The name and frame tables are indexed by the animation type's value
 * shifted up by one. The symbol map is indexed directly by the symbol's value and a size column.
 */
namespace SevensUp.Objects
{
    public class AnimationHelper
    {
        /// <summary>
        /// Entries line up with the frames table below. For example, a type with value 0 reads
        /// index 1, "animation_seven".
        /// </summary>
        private static string[] names = new string[]
        {
            "",
            "animation_seven",
            "animation_bell",
            "animation_melon",
            "animation_grapes",
            "animation_plum",
            "animation_orange",
            "animation_lemon",
            "animation_cherry",
            "animation_diamond",

            "winalert",
        };
       
        /// <summary>
        /// Column 0 is the normal win and column 1 the large win. Every row holds the same type in
        /// both columns, so the large flag currently selects the same value.
        /// </summary>
        private static SlotAnimationType[,] symbolMap = new SlotAnimationType[,] 
        { 
            { SlotAnimationType.Seven, SlotAnimationType.Seven }, 
            { SlotAnimationType.Bell, SlotAnimationType.Bell }, 
            { SlotAnimationType.Melon, SlotAnimationType.Melon }, 
            { SlotAnimationType.Grapes, SlotAnimationType.Grapes }, 
            { SlotAnimationType.Plum, SlotAnimationType.Plum }, 
            { SlotAnimationType.Orange, SlotAnimationType.Orange }, 
            { SlotAnimationType.Lemon, SlotAnimationType.Lemon }, 
            { SlotAnimationType.Cherry, SlotAnimationType.Cherry }, 
            { SlotAnimationType.Diamond, SlotAnimationType.Diamond }, 

            { SlotAnimationType.None, SlotAnimationType.None }, 
            { SlotAnimationType.None, SlotAnimationType.None }, 
        };

        /// <summary>
        /// Frame counts are per type, shifted by one like the names. For example, index 10,
        /// labelled WinalertBorder, holds 20.
        /// </summary>
        private static int[] frames = new int[]
        {
            0,          //None
            15,
            15,
            15,
            15,
            15,
            15,
            15,
            15,             
            15,             //Diamond
            20,             //WinalertBorder
            20,             //WinalertBorderLarge
        };

        public static string AnimationAssetName(SlotAnimationType type)
        {
            return names[(int)type + 1];
        }

        public static int AnimationFrameCount(SlotAnimationType type)
        {
            return frames[(int)type + 1];
        }

        public static SlotAnimationType WinPatternToType(SevensUp.Logic.SlotSymbol symbol, bool large)
        {
            // The row is the symbol's integer value with no shift, and the column is 1 for large.
            return symbolMap[(int)symbol, large ? 1 : 0];
        }

        public static SlotAnimationType WinPatternToType(SevensUp.Logic.SlotSymbol symbol, int winCount)
        {
            // More than four winning symbols counts as large. For example, 5 gives true and 4
            // gives false.
            return WinPatternToType(symbol, winCount > 4);
        }
    }
}
