namespace PowerDiamonds.Logic
{
    public static class SlotInfo
    {
        /// <summary>
        /// true, if the symbol is a bonus symbol, which a bonus animation draws instead of the reel.
        /// PowerDiamonds has none: the Diamond is the wild and the reels draw it.
        /// </summary>
        public static bool IsBonus(SlotSymbol symbol)
        {
            // Returns false for every symbol, Diamond included.
            return false;
        }
    }
}
