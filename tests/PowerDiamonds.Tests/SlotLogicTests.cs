/*
 * Tests the reel matrix, pay line evaluation, the diamond expansion and its feature flag, the win
 * song brackets and the casino RNG. Matrix and Evaluate build a SlotMatrix from explicit symbols
 * and run PayLines.CalculateWinning on it at a given bet; PayTableShownTests reuses both to check
 * the pay table screen against what the lines actually pay. The random tests initialize a PARS for
 * 5 reels of 3 rows and repeat many spins, asserting a rule on every spin. Expected payouts are
 * OddsTable.GetMultiplier times the bet, truncated to int.
 */
using System.Collections.Generic;
using System.Reflection;
using PowerDiamonds.GameScreens;
using PowerDiamonds.Logic;
using PowerDiamonds.Reels;
using RENNONEX.Core.RNG;
using RENNONEX.Core.Widgets;
using RENNONEX.Logic;
using Xunit;

namespace PowerDiamonds.Tests
{
    /// <summary>
    /// The rules of the slot logic: line evaluation, the diamond feature, the pay table, the RNG.
    /// </summary>
    public class SlotLogicTests
    {
        /// <summary>
        /// One-letter aliases so that each reel argument reads as a short row of symbols.
        /// </summary>
        const SlotSymbol S7 = SlotSymbol.Seven, B = SlotSymbol.Bell, M = SlotSymbol.Melon, G = SlotSymbol.Grapes,
            P = SlotSymbol.Plum, O = SlotSymbol.Orange, L = SlotSymbol.Lemon, C = SlotSymbol.Cherry, D = SlotSymbol.Diamond;

        /// <summary>
        /// A matrix from its reels (left to right), each given top to bottom
        /// </summary>
        internal static SlotMatrix Matrix(params SlotSymbol[][] reels)
        {
            // Only rows 0 to 2 are written, so each inner array needs at least three entries;
            // reels that are not given keep whatever a new SlotMatrix holds.
            var matrix = new SlotMatrix();
            for (int reel = 0; reel < reels.Length; reel++)
                for (int row = 0; row < 3; row++)
                    matrix.SetValues(reel, row, reels[reel][row]);
            return matrix;
        }

        internal static PayLines Evaluate(SlotMatrix matrix, int bet)
        {
            var lines = new PayLines();
            // Einsatz is the bet that each multiplier is applied to.
            lines.Einsatz = bet;
            lines.CalculateWinning(matrix);
            return lines;
        }

        [Fact]
        public void ThreeOnALinePayTheOddsTableOnThatLineOnly()
        {
            var lines = Evaluate(Matrix(new[] { S7, B, M }, new[] { S7, P, O }, new[] { S7, L, C }, new[] { B, M, G }, new[] { P, O, L }), 40);

            var win = Assert.Single(lines.GetWinLines());
            Assert.Equal(2, win.Line);
            Assert.True(win.LeftToRight);
            Assert.Equal(3, win.WinCount);
            // Won takes a reel index: reels 0 to 2 are part of the win, and reel 3 is not.
            Assert.True(win.Won(2) && !win.Won(3));
            Assert.Equal((int)(OddsTable.GetMultiplier(S7, 3) * 40), win.LinePayout);
            Assert.Equal(win.LinePayout, lines.CalcTotalWin());
        }

        [Fact]
        public void LinesAlsoPayFromTheRight()
        {
            var lines = Evaluate(Matrix(new[] { B, M, G }, new[] { P, O, L }, new[] { S7, L, C }, new[] { S7, M, G }, new[] { S7, O, L }), 40);

            var win = Assert.Single(lines.GetWinLines());
            Assert.Equal(2, win.Line);
            Assert.False(win.LeftToRight);
            Assert.True(win.Won(4) && win.Won(2) && !win.Won(1));
            Assert.Equal((int)(OddsTable.GetMultiplier(S7, 3) * 40), lines.CalcTotalWin());
        }

        [Fact]
        public void FiveOfAKindIsPaidOnce()
        {
            // Five sevens on the top row form a run from both sides, but only a single
            // left-to-right win at the five-of-a-kind multiplier may be reported.
            var lines = Evaluate(Matrix(new[] { S7, B, M }, new[] { S7, P, O }, new[] { S7, L, C }, new[] { S7, M, G }, new[] { S7, O, L }), 40);

            Assert.True(Assert.Single(lines.GetWinLines()).LeftToRight);
            Assert.Equal((int)(OddsTable.GetMultiplier(S7, 5) * 40), lines.CalcTotalWin());
        }

        [Fact]
        public void TheExpandedDiamondIsWildOnTheLinesThroughIt()
        {
            var lines = Evaluate(Matrix(new[] { B, M, G }, new[] { D, D, D }, new[] { B, L, C }, new[] { M, G, P }, new[] { O, L, C }), 40);

            var win = Assert.Single(lines.GetWinLines());
            Assert.Equal(2, win.Line);
            Assert.Equal(B, win.WinSymbol);
            Assert.True(win.Won(1));
            Assert.Equal((int)(OddsTable.GetMultiplier(B, 3) * 40), win.LinePayout);
        }

        [Fact]
        public void ADiamondExpandsToALockedReel()
        {
            var matrix = Matrix(new[] { B, M, G }, new[] { P, O, D }, new[] { B, L, C }, new[] { M, G, P }, new[] { O, L, C });
            // A single diamond on reel 1 calls for expansion, while reel 0, which has no diamond,
            // does not.
            Assert.True(matrix.NeedTransform(1));
            Assert.False(matrix.NeedTransform(0));
            Assert.False(matrix.IsLocked(1));

            // Transform fills reel 1 with diamonds and locks it; once locked, the reel no longer
            // needs a transform.
            matrix.Transform();

            Assert.True(matrix.IsLocked(1));
            Assert.False(matrix.NeedTransform(1));
            Assert.Equal(D, matrix.GetValues(1, 0));
        }

        [Fact]
        public void TheFeatureOfASpinStaysSetWhileItsDiamondExpands()
        {
            var pars = new PARS();
            pars.Initialize(5, 3);
            var matrix = new SlotMatrix();
            // Spins until one has the feature; this would loop forever if PARS never produced one.
            do
                matrix.Generate(pars, false);
            while (!matrix.Feature);
            int reel = 0;
            // A feature spin is expected to have a reel with an unexpanded diamond, so this search
            // stops before reel 5.
            while (!matrix.NeedTransform(reel))
                reel++;

            // the expansion, as SlotLine.SwitchSymbol writes it
            for (int row = 0; row < 3; row++)
                matrix.SetValues(reel, row, D);

            // Writing the expanded diamonds through SetValues must not clear Feature.
            Assert.True(matrix.Feature);
        }

        [Fact]
        public void ARespinKeepsTheLockedReelAndHasTheFeatureOnlyForANewDiamond()
        {
            var pars = new PARS();
            pars.Initialize(5, 3);
            var matrix = Matrix(new[] { B, M, G }, new[] { P, O, L }, new[] { D, D, D }, new[] { M, G, P }, new[] { O, L, C });
            for (int respin = 0; respin < 200; respin++)
            {
                // Generate with true is a respin: the full-diamond reel 2 counts as locked and
                // stays, and Feature is true exactly when reel 1 or 3 gets a new diamond.
                matrix.Generate(pars, true);

                Assert.True(matrix.IsLocked(2));
                Assert.Equal(matrix.NeedTransform(1) || matrix.NeedTransform(3), matrix.Feature);
            }
        }

        [Fact]
        public void DiamondsLandOnlyOnTheMiddleReelsOnePerReel()
        {
            var pars = new PARS();
            pars.Initialize(5, 3);
            var matrix = new SlotMatrix();
            for (int spin = 0; spin < 1000; spin++)
            {
                matrix.Generate(pars, false);
                for (int reel = 0; reel < 5; reel++)
                {
                    int diamonds = 0;
                    for (int row = 0; row < 3; row++)
                        if (matrix.GetValues(reel, row) == D)
                            diamonds++;
                    // Reels 0 and 4 never show a diamond, and reels 1 to 3 show at most one each.
                    Assert.True(diamonds <= (reel == 0 || reel == 4 ? 0 : 1));
                }
            }
        }

        [Fact]
        public void EveryStopOfTheReelCanBeTheFirstShown()
        {
            var pars = new PARS();
            pars.Initialize(5, 3);
            var matrix = new SlotMatrix();
            var firsts = new HashSet<int>();
            for (int spin = 0; spin < 3000; spin++)
            {
                matrix.Generate(pars, false);
                // ReelIndex[0] is the strip position reel 0 shows first; after 3000 spins every
                // position of the private vReels strip for reel 0 should have come up.
                firsts.Add(matrix.ReelIndex[0]);
            }
            var reels = (List<int>[])typeof(PARS).GetField("vReels", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pars);
            Assert.Equal(reels[0].Count, firsts.Count);
        }

        [Fact]
        public void TheWinLineSongFollowsThePayoutBrackets()
        {
            // Each bracket's lower bound is inclusive: 49 falls in the first bracket, while 50,
            // 200 and 1000 each start the next one.
            Assert.Equal("output0_50", WinLineHelper.GetWinAnimationSoundAssetName(49));
            Assert.Equal("output50_200", WinLineHelper.GetWinAnimationSoundAssetName(50));
            Assert.Equal("output200_1000", WinLineHelper.GetWinAnimationSoundAssetName(200));
            Assert.Equal("output1000", WinLineHelper.GetWinAnimationSoundAssetName(1000));
        }

        [Fact]
        public void RandomNumbersExcludeTheUpperBound()
        {
            var seen = new HashSet<int>();
            for (int i = 0; i < 2000; i++)
            {
                // Both calls must give only 0 to 4 for the range (0, 5), and 2000 draws of each
                // should reach all five values.
                seen.Add(CasinoRNG.GetNumberRange(0, 5));
                seen.Add(CasinoRNG.GetNumber(0, 5));
            }
            Assert.Equal(new HashSet<int> { 0, 1, 2, 3, 4 }, seen);
            // The integer bounds 40 and 70 come back as a fraction between 0.40 and 0.69.
            Assert.InRange(CasinoRNG.GetNumberRangeF(40, 70), 0.40f, 0.69f);
        }
    }

    /// <summary>
    /// Joins the GraphicsDevice collection because the WidgetManager needs the fixture's Game.
    /// </summary>
    [Collection("GraphicsDevice")]
    public class PayTableShownTests : IClassFixture<ContentFixture>
    {
        ContentFixture fixture;

        public PayTableShownTests(ContentFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ThePayTableShowsWhatTheLinesPay()
        {
            var logic = new PlayerLogic();
            logic.Einsatz = 120;
            var screen = new PayTableScreen(new WidgetManager(fixture.Game, "Content"), null, logic);

            screen.UpdatePayTable();

            // text holds one row for each symbolMap entry and three columns, read here after
            // UpdatePayTable has filled them for a bet of 120.
            var shown = (string[,])typeof(PayTableScreen).GetField("text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
            for (int i = 0; i < PayTableHelper.symbolMap.Length; i++)
            {
                SlotSymbol symbol = PayTableHelper.symbolMap[i];
                // The filler must differ from the tested symbol so that only the run being tested
                // can pay on the middle line.
                SlotSymbol other = symbol == SlotSymbol.Cherry ? SlotSymbol.Lemon : SlotSymbol.Cherry;
                for (int j = 0; j < 3; j++)
                {
                    // 5 - j of the symbol from the left on the middle line (line 1)
                    var reels = new SlotSymbol[5][];
                    for (int reel = 0; reel < 5; reel++)
                        reels[reel] = new[] { other, reel < 5 - j ? symbol : other, other };
                    var lines = SlotLogicTests.Evaluate(SlotLogicTests.Matrix(reels), logic.Einsatz);
                    // lines[0] is the middle line; the filler may also win on other lines, but
                    // those are not checked.
                    Assert.Equal(shown[i, j], lines[0].LinePayout.ToString());
                }
            }
        }
    }
}
