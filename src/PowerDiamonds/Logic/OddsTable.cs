namespace PowerDiamonds.Logic
{
    /// <summary>
    /// The pay table: the multiplier of the bet (Einsatz) for a line of 3, 4 or 5 equal symbols.
    /// The pay lines (PayLine) and the pay table screen both read it.
    /// </summary>
    public static class OddsTable
    {
        // rows: SlotSymbol Seven .. Cherry, Diamond; columns: count of symbols 0 .. 5
        static float[,] multipliers = new float[,]{
            {0,0,0,2,10,100},       // Seven
            {0,0,0,1,5,50},         // Bell
            {0,0,0,0.5f,2,10},      // Melon
            {0,0,0,0.5f,2,10},      // Grapes
            {0,0,0,0.25f,1,5},      // Plum
            {0,0,0,0.25f,1,5},      // Orange
            {0,0,0,0.25f,1,5},      // Lemon
            {0,0,0,0.5f,1.5f,5},    // Cherry
            {0,0,0,0,0,0}           // Diamond (wild, no line of its own)
        };

        /// <summary>
        /// Returns the multiplier of the bet for count symbols on a line
        /// </summary>
        public static float GetMultiplier(SlotSymbol symbol, int count)
        {
            // The symbol's enum value is the row and count is the column. A count above 5 or a
            // symbol past Diamond throws IndexOutOfRangeException. Counts below 3 give 0, which
            // means no win.
            return multipliers[(int)symbol, count];
        }
    }
}
