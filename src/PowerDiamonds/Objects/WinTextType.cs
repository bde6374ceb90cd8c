/*
 * Lists the kinds of win text: five of a kind, big, super big.
 */
namespace PowerDiamonds.Objects
{
    public enum WinTextType
    {
        FiveOfAKind,
        BigWin,
        SuperBigWin
    }
}
