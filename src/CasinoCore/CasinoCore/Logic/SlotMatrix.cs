namespace SevensUp.Logic
{
    public class SlotMatrix
    {
        public int[] ReelIndex = new int[1];
        public void Generate(PARS parSheet, bool feature)
        {

            parSheet.Generate(this, feature);
        }
        public SlotSymbol GetValues(int line, int slot)
        {
            return (SlotSymbol)values[line, slot];
        }
        public void SetValues(int line, int slot, SlotSymbol value)
        {
            values[line, slot] = (int)value;
        }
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
        int[,] values = new int[1, 1];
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
    }
}
