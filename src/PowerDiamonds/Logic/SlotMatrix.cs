namespace PowerDiamonds.Logic
{
    /// <summary>
    /// values is [reel, row]: 5 reels of 3 rows.
    /// </summary>
    public class SlotMatrix
    {
        public int[] ReelIndex = new int[5];
        public void Generate(PARS parSheet, bool feature)
        {

            parSheet.Generate(this, feature);
            // a new diamond (not a locked reel of the respin) brings the feature
            hasFeature = false;
            for (int i = 0; i < ReelCount; i++)
            {
                if (NeedTransform(i))
                    hasFeature = true;
            }
        }
        public SlotSymbol GetValues(int line, int slot)
        {
            return (SlotSymbol)values[line, slot];
        }
        public void SetValues(int line, int slot, SlotSymbol value)
        {
            values[line, slot] = (int)value;
        }
        /// <summary>
        /// Copies the symbols only, not ReelIndex or the feature flag.
        /// </summary>
        public void CopyTo(SlotMatrix dest)
        {
            for (int i = values.GetLowerBound(0); i <= values.GetUpperBound(0); i++)
            {
                for (int j = values.GetLowerBound(1); j <= values.GetUpperBound(1); j++)
                {
                    dest.SetValues(i, j, GetValues(i, j));
                }
            }
        }
        int[,] values = new int[5, 3];
        bool hasFeature;
        /// <summary>
        /// LineCount and SlotCount are upper bounds (4 and 2), one less than ReelCount and
        /// ReelLength (5 and 3).
        /// </summary>
        public int LineCount
        {
            get { return values.GetUpperBound(0); }
        }
        public int SlotCount
        {
            get { return values.GetUpperBound(1); }
        }
        /// <summary>
        /// Anzahl der Walzen
        /// </summary>
        public int ReelCount
        {
            get { return values.GetUpperBound(0) + 1; }
        }
        /// <summary>
        /// Anzahl der Elemente des Slots
        /// </summary>
        public int ReelLength
        {
            get { return values.GetUpperBound(1) + 1; }
        }
        /// <summary>
        /// Counts reels holding the symbol at least once. Example: diamonds on reels 1 and 3 give
        /// 2.
        /// </summary>
        public int SymbolLineCount(SlotSymbol symbol)
        {
            int lines = 0;
            for (int i = values.GetLowerBound(0); i <= values.GetUpperBound(0); i++)
            {
                var containment = 0;
                for (int j = values.GetLowerBound(1); j <= values.GetUpperBound(1); j++)
                {
                    if (values[i, j] == (int)symbol)
                    {
                        containment = 1;
                        break;
                    }
                }
                if (containment > 0)
                {
                    lines++;
                }
            }
            return lines;
        }
        /// <summary>
        /// true, if the last Generate brought a diamond that expands (the diamond feature with a respin);
        /// it stays set while the diamond expands
        /// </summary>
        public bool Feature
        {
            get { return hasFeature; }
        }
        /// <summary>
        /// true, if the reel is all diamonds (an expanded wild reel, held on the respin)
        /// </summary>
        public bool IsLocked(int line)
        {
            for (int j = 0; j < ReelLength; j++)
            {
                if (values[line, j] != (int)SlotSymbol.Diamond)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// true, if the reel shows a diamond that still has to expand to the whole reel
        /// </summary>
        public bool NeedTransform(int line)
        {
            // False for a reel without a diamond and for one that is already all diamonds.
            for (int j = 0; j < ReelLength; j++)
            {
                if (values[line, j] == (int)SlotSymbol.Diamond)
                    return !IsLocked(line);
            }
            return false;
        }
        /// <summary>
        /// Expands every diamond to the whole reel
        /// </summary>
        public void Transform()
        {
            // After this, NeedTransform is false for every reel, but Feature keeps the value set
            // by Generate.
            for (int i = 0; i < ReelCount; i++)
            {
                if (NeedTransform(i))
                {
                    for (int j = 0; j < ReelLength; j++)
                        values[i, j] = (int)SlotSymbol.Diamond;
                }
            }
        }
    }
}
