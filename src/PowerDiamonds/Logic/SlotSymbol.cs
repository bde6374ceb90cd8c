namespace PowerDiamonds.Logic
{
    /// <summary>
    /// Slot machine symbols
    /// </summary>
    public enum SlotSymbol
    {
        /// <summary>
        /// Values 0 to 8 equal the same-named SlotAnimationType members.
        /// </summary>
        Seven,
        Bell,
        Melon,
        Grapes,
        Plum,
        Orange,
        Lemon,
        Cherry,
        Diamond
    }
}
