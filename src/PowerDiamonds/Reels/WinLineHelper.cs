using PowerDiamonds.Logic;

namespace PowerDiamonds.Reels
{
    public static class WinLineHelper
    {
        /// <summary>
        /// Duration (ms) of counting the win of a game into the win field
        /// </summary>
        public static double WinAnimationDuration(PayLines payLines)
        {
            // Order matters: SuperBigWin is checked before BigWin, and both come before the ratio
            // test. A total win of at least ten times Einsatz gets 3000 ms, e.g. Einsatz 20 with a
            // win of 200.
            if (payLines.SuperBigWin)
                return 8000;
            if (payLines.BigWin)
                return 5000;
            if (payLines.CalcTotalWin() >= payLines.Einsatz * 10)
                return 3000;
            return 1500;
        }

        /// <summary>
        /// Texture of the given win line (1 .. 10)
        /// </summary>
        public static string WinLineAssetName(int line)
        {
            return "Games/Fruits/Textures/Winlines/winline" + line;
        }

        /// <summary>
        /// Song (under Games/Fruits/Sounds/winlines/) that counts the win lines,
        /// chosen by the payout / 100 (brackets of WinLineSoundOffsets)
        /// </summary>
        public static string GetWinAnimationSoundAssetName(int payout)
        {
            // The caller passes the payout already divided by 100. For example, a payout of 12345
            // arrives as 123 and selects "output50_200".
            if (payout < 50)
                return "output0_50";
            if (payout < 200)
                return "output50_200";
            if (payout < 1000)
                return "output200_1000";
            return "output1000";
        }
    }
}
