/*
 * Scores a five-reel, three-row spin against ten fixed pay lines and draws new spins from shuffled
 * virtual reels. PayLineMapper turns the line table into [reel, row] masks, and PayLines builds
 * two PayLine objects per mask: one read left to right and one read right to left.
 * PayLines.CalculateWinning resets every line, copies each line's five symbols out of the
 * SlotMatrix and evaluates them with Diamond as wild. Totals, win flags, highlight maps and
 * animation lists are then read from that stored state, so they stay stale until the next
 * CalculateWinning. PARS.Initialize must run before PARS.Generate, which fills the matrix from the
 * reels built there.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
namespace PowerDiamonds.Logic
{
    /// <summary>
    /// Holds the symbols and result of one pay line in one reading direction; its mask comes from
    /// the owning PayLines, and its state is only valid after FromSlotMatrix and CalculateWinning.
    /// </summary>
    public class PayLine
    {
        public byte[,] Map { get { return payLines.LineMap(Line - 1); } }
        PayLines payLines;
        SlotSymbol[] slots;
        SlotSymbol winSymbol;
        /// <summary>
        /// One flag per reel in order 0..4, true where that reel belongs to the winning run.
        /// </summary>
        bool[] won;
        bool lineWon;
        float multiplier;
        int line;
        /// <summary>
        /// Length of the winning run, 0 when the line has not won; 5 means five of a kind.
        /// </summary>
        int winCount;
        bool leftToRight;
        /// <summary>
        /// true, wenn die Linie eine Gewinnlinie ist
        /// </summary>
        public bool LineWon { get { return lineWon; } }
        /// <summary>
        /// <para>Liefert den Multiplikator, mit dem der Einsatz auf diese Linie multipliziert wird</para>
        /// </summary>
        public float Multiplier { get { return multiplier; } }
        /// <summary>
        /// <para>Liefert die Gewinnlinie</para>
        /// </summary>
        public int Line { get { return line; } }

        public int WinCount { get { return winCount; } }
        public bool Won(int index)
        {
            return won[index];
        }
        /// <summary>
        /// Liefert das Symbol der Linie
        /// </summary>
        public SlotSymbol WinSymbol { get { return winSymbol; } }
        public SlotSymbol Symbol(int slot)
        {
            return slots[slot];
        }
        /// <summary>
        /// <para>Bestimmt die Richtung der Auswertung der Linie</para>
        /// <para>true, von links nach recht (0,1,2,3,4)</para>
        /// <para>false, von recht nach links (4,3,2,1,0)</para>
        /// </summary>
        public bool LeftToRight { get { return leftToRight; } }

        /// <summary>
        /// Liefert die Auszahlung dieser Linie
        /// </summary>
        public int LinePayout { get { return (int)Math.Round(Multiplier * payLines.Einsatz); } }
        /// <summary>
        /// slots and won always have five entries, one per reel.
        /// </summary>
        public PayLine(int line, PayLines lines, int lineCount, bool leftToRight)
        {
            this.payLines = lines;
            this.line = line;
            this.leftToRight = leftToRight;
            slots = new SlotSymbol[5];
            won = new bool[5];
        }
        /// <summary>
        /// Dimension 0 of the mask is the reel and each reel holds exactly one 1, so slots receives
        /// five symbols in reel order: slots[r] comes from reel r at the row the line uses.
        /// GetValues takes (reel, row) in the same order as the mask.
        /// </summary>
        public void FromSlotMatrix(SlotMatrix matrix)
        {
            int slotIndex = 0;
            for (int row = Map.GetLowerBound(0); row <= Map.GetUpperBound(0); row++)
            {
                for (int column = Map.GetLowerBound(1); column <= Map.GetUpperBound(1); column++)
                {
                    if (Map[row, column] != 0)
                    {
                        slots[slotIndex] = matrix.GetValues(row, column);
                        slotIndex++;
                    }
                }
            }
        }
        /// <summary>
        /// Marks the cells of this line's winning run in slotMap, indexed [reel, row]: 1 for a
        /// normal win, 2 for five of a kind. A cell holding -1 is left alone, and a 2 set by
        /// another line is never lowered to 1. With clear, cells outside this line are zeroed,
        /// which also wipes marks left by earlier lines.
        /// </summary>
        public void ToSlotMap(ref int[,] slotMap, bool clear, bool feature)
        {
            int index = 0;
            for (int row = Map.GetLowerBound(0); row <= Map.GetUpperBound(0); row++)
            {
                for (int column = Map.GetLowerBound(1); column <= Map.GetUpperBound(1); column++)
                {
                    if (Map[row, column] != 0)
                    {
                        if (slotMap[row, column] != -1 && won[index])
                        {
                            if (WinCount > 4)
                                slotMap[row, column] = 2;
                            else if (slotMap[row, column] < 2)
                                slotMap[row, column] = 1;
                        }
                        // index advances for every cell on the line, not only won ones, so it
                        // stays aligned with won[] in reel order.
                        index++;
                    }
                    else if (clear)
                    {
                        slotMap[row, column] = 0;
                    }
                }
            }
        }
        /// <summary>
        /// The animation map uses exactly the same marking as the slot map.
        /// </summary>
        public void ToAnimationMap(ref int[,] slotMap, bool clear, bool feature)
        {
            ToSlotMap(ref slotMap, clear, feature);
        }
        /// <summary>
        /// Adds each winning symbol's animation type once; WinPatternToType decides which symbols
        /// have one. For five of a kind it also adds the win-alert border, plus the large border
        /// when any of the line's symbols maps to the Diamond type. A line that has not won adds
        /// nothing.
        /// </summary>
        public void ToAnimationList(List<PowerDiamonds.Objects.SlotAnimationType> list, PowerDiamonds.Reels.Slotmachine slotmachine)
        {
            if (LineWon)
            {
                for (int i = slots.GetLowerBound(0); i <= slots.GetUpperBound(0); i++)
                {
                    var pattern = Objects.AnimationHelper.WinPatternToType(slots[i], false);
                    if (pattern != Objects.SlotAnimationType.None)
                    {
                        if (won[i] && !list.Contains(pattern))
                        {
                            list.Add(pattern);
                        }
                        if (winCount > 4 && !list.Contains(Objects.SlotAnimationType.WinalertBorder))
                        {
                            list.Add(Objects.SlotAnimationType.WinalertBorder);
                        }
                        if (winCount > 4 && pattern == Objects.SlotAnimationType.Diamond && !list.Contains(Objects.SlotAnimationType.WinalertBorderLarge))
                        {
                            list.Add(Objects.SlotAnimationType.WinalertBorderLarge);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Example, left to right with Diamond, Cherry, Diamond, Cherry, Seven: the first Diamond
        /// keeps winSymbol at Diamond, the first Cherry becomes winSymbol, the second Diamond
        /// counts as Cherry, and Seven breaks the run, so count is 4 and won[0..3] are set. Right
        /// to left, the same reels give Seven, then Cherry breaks the run, so count is 1. Five
        /// diamonds leave winSymbol as Diamond with count 5.
        /// </summary>
        public bool CalculateWinning(int lineCount)
        {
            // Clears the previous result; winSymbol is reassigned just below.
            Reset();
            int start = leftToRight ? 0 : slots.GetUpperBound(0);
            int step = leftToRight ? 1 : -1;
            // the diamond is wild: the first other symbol is the win symbol
            winSymbol = SlotSymbol.Diamond;
            int count = 0;
            // The bounds test ends the walk at either end of the array, whichever sign step has.
            for (int i = start; i >= 0 && i <= slots.GetUpperBound(0); i += step)
            {
                if (slots[i] != SlotSymbol.Diamond)
                {
                    if (winSymbol == SlotSymbol.Diamond)
                        winSymbol = slots[i];
                    else if (slots[i] != winSymbol)
                        break;
                }
                count++;
            }
            // Whether a run pays at all is decided by OddsTable; a value of 0 means no win.
            float value = OddsTable.GetMultiplier(winSymbol, count);
            // five of a kind is paid once, from left to right
            if (value > 0 && (leftToRight || count < slots.Length))
            {
                multiplier = value;
                winCount = count;
                lineWon = true;
                // Marks the run from the start reel in the walk direction; for example, right to
                // left with count 2 sets won[4] and won[3].
                for (int i = 0; i < count; i++)
                    won[start + i * step] = true;
            }
            return lineWon;
        }
        /// <summary>
        /// winSymbol is not cleared, but with LineWon false it is not counted by any aggregate.
        /// </summary>
        public void Reset()
        {
            winCount = 0;
            multiplier = 0.0f;
            lineWon = false;
            for (int i = 0; i <= won.GetUpperBound(0); i++)
                won[i] = false;
        }
    }
    /// <summary>
    /// Owns all pay lines and the stake, and aggregates their results for payout, win alerts and
    /// display.
    /// </summary>
    public class PayLines
    {
        /// <summary>
        /// Counts direction-specific lines, so ten masks give 20.
        /// </summary>
        public int LineCount { get { return items.Count; } }
        /// <summary>
        /// Stake used for every payout: each won line pays its multiplier times Einsatz.
        /// </summary>
        public float Einsatz { get; set; }
        public float EinsatzLinie { get; set; }
        List<PayLine> items;
        List<byte[,]> maps;
        /// <summary>
        /// Number of line objects that won in the last CalculateWinning; a run counted from both
        /// ends adds two.
        /// </summary>
        int winCount;
        public bool WinAlert { get { return BigWin || SuperBigWin || MaxWinCount > 4; } }
        public bool WinAlertBorder { get { return WinAlert; } }
        public byte[,] LineMap(int index)
        {
            return maps[index];
        }
        /// <summary>
        /// Two lines are created per mask, both with the same 1-based number and left to right
        /// first, so items 2i and 2i+1 share mask i.
        /// </summary>
        public PayLines()
        {
            items = new List<PayLine>();
            maps = new List<byte[,]>();
            PayLineMapper.LineMaps(maps);
            for (int i = 0; i < maps.Count; i++)
            {
                PayLine line = new PayLine((i + 1), this, 5, true);
                items.Add(line);
                line = new PayLine((i + 1), this, 5, false);
                items.Add(line);
            }
        }
        public void CalculateWinning(SlotMatrix matrix)
        {
            // Resetting first keeps winCount and the line flags from carrying over from the
            // previous spin.
            Reset();
            foreach (var item in items)
            {
                item.FromSlotMatrix(matrix);
                if (item.CalculateWinning(LineCount))
                    winCount++;
            }
        }
        public bool CheckWin(SlotMatrix matrix)
        {
            CalculateWinning(matrix);
            // The test is strictly greater, so a total equal to the stake, e.g. 10 on a stake of
            // 10, returns false.
            return CalcTotalWin() > Einsatz;
        }
        /// <summary>
        /// Each line is rounded on its own before summing, and Math.Round sends halves to the even
        /// neighbour: multiplier 0.5 on stake 5 gives 2.5, which becomes 2.
        /// </summary>
        public int CalcTotalWin()
        {
            int ret = 0;
            foreach (var item in items)
            {
                if (item.LineWon)
                {
                    ret += (int)Math.Round(item.Multiplier * Einsatz);
                }
            }
            return ret;
        }
        /// <summary>
        /// Zeroes the whole map first, then overlays every won line without clearing, so marks from
        /// several lines combine and a 2 wins over a 1.
        /// </summary>
        public void ToSlotMap(ref int[,] slotMap, bool feature)
        {
            for (int i = slotMap.GetLowerBound(0); i <= slotMap.GetUpperBound(0); i++)
            {
                for (int j = slotMap.GetLowerBound(1); j <= slotMap.GetUpperBound(1); j++)
                {
                    slotMap[i, j] = 0;
                }
            }
            for (int index = 0; index < items.Count; index++)
            {
                if (items[index].LineWon)
                {
                    items[index].ToSlotMap(ref slotMap, false, feature);
                }
            }
        }
        public void ToAnimationMap(ref int[,] animationMap, bool feature)
        {
            for (int i = animationMap.GetLowerBound(0); i <= animationMap.GetUpperBound(0); i++)
            {
                for (int j = animationMap.GetLowerBound(1); j <= animationMap.GetUpperBound(1); j++)
                {
                    animationMap[i, j] = 0;
                }
            }
            for (int index = 0; index < items.Count; index++)
            {
                if (items[index].LineWon)
                {
                    items[index].ToAnimationMap(ref animationMap, false, feature);
                }
            }
        }

        /// <summary>
        /// The list may arrive non-empty; existing entries are kept, and each line only adds types
        /// that are still missing.
        /// </summary>
        public void ToAnimationList(List<PowerDiamonds.Objects.SlotAnimationType> list, PowerDiamonds.Reels.Slotmachine slotmachine)
        {
            foreach (var line in items)
            {
                if (line.LineWon)
                {
                    line.ToAnimationList(list, slotmachine);
                }
            }
        }
        /// <summary>
        /// PayLine
        /// </summary>
        public PayLine this[int index]
        {
            get { return items[index]; }
        }
        /// <summary>
        /// Returns a new list in item order; changing it does not change the lines.
        /// </summary>
        public List<PayLine> GetWinLines()
        {
            var ret = new List<PayLine>();
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].LineWon)
                {
                    ret.Add(items[i]);
                }
            }
            return ret;
        }

        public void Reset()
        {
            foreach (PayLine line in items)
            {
                line.Reset();
            }
            winCount = 0;
        }
        public int Count
        {
            get { return items.Count; }
        }
        public int WinCount { get { return winCount; } }
        public bool HasWon { get { return WinCount > 0; } }
        /// <summary>
        /// Longest winning run over all lines, 0 when none won.
        /// </summary>
        public int MaxWinCount
        {
            get
            {
                int res = 0;
                foreach (var item in items)
                {
                    if (item.WinCount > res)
                        res = item.WinCount;
                }
                return res;
            }
        }
        /// <summary>
        /// Only won lines are checked, so the result is true when no line won.
        /// </summary>
        public bool WinSymbolIs(SlotSymbol symbol)
        {
            bool ret = true;
            foreach (var item in items)
            {
                if (item.LineWon && item.WinSymbol != symbol)
                {
                    ret = false;
                    break;
                }
            }
            return ret;
        }
        public bool FiveOfAKind { get { return MaxWinCount > 4; } }
        /// <summary>
        /// int divided by float is float division: a total of 500 on stake 10 gives 50, a big win.
        /// With Einsatz 0 every payout is 0, 0/0 is NaN, and both tests are false.
        /// </summary>
        public bool BigWin { get { return CalcTotalWin() / Einsatz >= 50; } }
        public bool SuperBigWin { get { return CalcTotalWin() / Einsatz >= 200; } }
    }
    /// <summary>
    /// Builds shuffled virtual reels from a symbol-count table and draws visible reel windows and
    /// stripes from them with the casino RNG.
    /// </summary>
    public class PARS
    {
        // per reel and symbol (Seven .. Cherry, Diamond): n - 1 stops on the reel;
        // one Diamond on the reels 2 to 4 only
        static int[,] reelMapNormal = new int[,]{
            {5,7,9,9,10,10,10,11,1},
            {5,7,9,9,10,10,10,11,2},
            {5,7,9,9,10,10,10,11,2},
            {5,7,9,9,10,10,10,11,2},
            {5,7,9,9,10,10,10,11,1}
        };
        /// <summary>
        /// One virtual reel per reel, filled by PrepareReels; the entries are null until Initialize
        /// runs.
        /// </summary>
        List<int>[] vReels = new List<int>[5];

        void LoadParsheet()
        {
            PrepareReels();
        }
        /// <summary>
        /// Walks n down from the end and swaps position n with an index k drawn by GetNumber(0, n +
        /// 1), in the manner of a Fisher–Yates shuffle.
        /// </summary>
        void Shuffle(List<int> list)
        {
            int n = list.Count;
            while (n > 1)
            {
                n--;
                int k = RENNONEX.Core.RNG.CasinoRNG.GetNumber(0, n + 1);
                int value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }
        /// <summary>
        /// A table entry n adds n - 1 stops of symbol index j, so reels 0 and 4 have
        /// 4+6+8+8+9+9+9+10+0 = 63 stops and reels 1 to 3 have 64.
        /// </summary>
        void PrepareReels()
        {
            for (int i = 0; i < vReels.Length; i++)
            {
                List<int> reel = new List<int>();
                for (int j = reelMapNormal.GetLowerBound(1); j <= reelMapNormal.GetUpperBound(1); j++)
                {
                    for (int k = 1; k < reelMapNormal[i, j]; k++)
                    {
                        reel.Add(j);
                    }
                }

                Shuffle(reel);

                vReels[i] = new List<int>();
                for (int j = 0; j < reel.Count; j++)
                {
                    vReels[i].Add(reel[j]);
                }
            }
        }
        /// <summary>
        /// Must run before any Generate or GenerateStripe; calling it again rebuilds and reshuffles
        /// every reel.
        /// </summary>
        public void Initialize(int reelCount, int reelLength)
        {
            LoadParsheet();
        }
        /// <summary>
        /// Draws a random stop on the given reel, stores it in ReelIndex and writes the three
        /// consecutive symbols to rows 0..2; slotLine holds 3 entries to match ReelLength.
        /// </summary>
        public void RandomReelStops(int line, SlotMatrix matrix, bool feature)
        {
            int slotIndex = -1;
            int[] slotLine = new int[3];
            Generate(line, slotLine, ref slotIndex, feature);
            matrix.ReelIndex[line] = slotIndex;
            for (int row = 0; row < matrix.ReelLength; row++)
            {
                matrix.SetValues(line, row, (SlotSymbol)slotLine[row]);
            }
        }
        /// <summary>
        /// Fills stripe with random stops from the reel, redrawing while a value equals the one
        /// before, so neighbours never match; a drawn 5 is replaced by a value from GetNumber(0, 5)
        /// that also differs from its neighbour. Then reelIndex moves back by reelLength with wrap:
        /// on a 64-stop reel, index 1 with length 3 becomes -2 and then 62.
        /// </summary>
        public void GenerateStripe(int[] stripe, int line, int reelLength, ref int reelIndex)
        {
            int c = 0;
            int last = -1;
            while (c <= stripe.GetUpperBound(0))
            {
                for (int i = 0; i < reelLength; i++)
                {
                    stripe[c] = vReels[line][RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(0, vReels[line].Count)];
                    while (last == stripe[c])
                    {
                        stripe[c] = vReels[line][RENNONEX.Core.RNG.CasinoRNG.GetNumberRange(0, vReels[line].Count)];
                    }
                    if (stripe[c] == 5)
                    {
                        stripe[c] = RENNONEX.Core.RNG.CasinoRNG.GetNumber(0, 5);
                        while (stripe[c] == last)
                        {
                            stripe[c] = RENNONEX.Core.RNG.CasinoRNG.GetNumber(0, 5);
                        }
                    }
                    last = stripe[c];
                    c++;
                    // The stripe length need not be a multiple of reelLength, so the inner pass
                    // stops as soon as the array is full.
                    if (c > stripe.GetUpperBound(0)) break;
                }
            }
            reelIndex -= reelLength;
            if (reelIndex < 0)
            {
                reelIndex = vReels[line].Count + reelIndex;
            }
        }
        /// <summary>
        /// With feature false every reel is redrawn; in a respin the all-Diamond reels keep their
        /// symbols.
        /// </summary>
        public void Generate(SlotMatrix matrix, bool feature)
        {
            for (int i = 0; i < matrix.ReelCount; i++)
            {
                // a respin keeps the locked (diamond) reels
                if (!feature || !matrix.IsLocked(i))
                    RandomReelStops(i, matrix, feature);
            }
        }
        /// <summary>
        /// Reads three stops from a random start, wrapping to 0: on a 63-stop reel, a start of 62
        /// yields stops 62, 0 and 1.
        /// </summary>
        void Generate(int line, int[] slotLine, ref int reelIndex, bool feature)
        {
            int number = RENNONEX.Core.RNG.CasinoRNG.GetNumber(0, vReels[line].Count);
            reelIndex = number;
            for (int i = 0; i < 3; i++)
            {
                slotLine[i] = vReels[line][number];
                number++;
                if (number >= vReels[line].Count)
                {
                    number = 0;
                }
            }
        }
    }
    public static class PayLineMapper
    {
        // the row (0 top, 1 middle, 2 bottom) of each reel for the lines 1 to 10
        static int[,] lines = new int[,]{
            {1,1,1,1,1},
            {0,0,0,0,0},
            {2,2,2,2,2},
            {0,1,2,1,0},
            {2,1,0,1,2},
            {0,0,1,0,0},
            {2,2,1,2,2},
            {1,0,0,0,1},
            {1,2,2,2,1},
            {0,1,1,1,0}
        };
        /// <summary>
        /// Fills the masks [reel, row] of the pay lines
        /// </summary>
        public static void LineMaps(List<byte[,]> maps)
        {
            for (int line = 0; line <= lines.GetUpperBound(0); line++)
            {
                // The mask is indexed [reel, row] like the SlotMatrix values; each reel gets
                // exactly one 1, at the row the line passes through. For example, {0,1,2,1,0} sets
                // [0,0], [1,1], [2,2], [3,1] and [4,0].
                byte[,] map = new byte[5, 3];
                for (int reel = 0; reel < 5; reel++)
                {
                    map[reel, lines[line, reel]] = 1;
                }
                // Masks are appended to the caller's list without clearing it, so mask i belongs
                // to line i + 1 only when the list starts empty.
                maps.Add(map);
            }
        }
    }
}
