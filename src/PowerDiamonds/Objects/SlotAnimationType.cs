/*
 * Lists the animations a slot can play, with None fixed at -1.
 */
namespace PowerDiamonds.Objects
{
    public enum SlotAnimationType
    {
        None = -1,
        /// <summary>
        /// Seven through Diamond follow SlotSymbol's order, so each has the same number.
        /// </summary>
        Seven,
        Bell,
        Melon,
        Grapes,
        Plum,
        Orange,
        Lemon,
        Cherry,
        Diamond,
        WinalertBorder,
        WinalertBorderLarge
    }
}
