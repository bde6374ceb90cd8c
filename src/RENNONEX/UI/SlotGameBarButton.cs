/*
 * Each button has a fixed number, and together they cover 0 to 9 once each.
 */
namespace RENNONEX.UI
{
    public enum SlotGameBarButton
    {
        Start = 0,
        Paytable = 8,
        Gamble = 3,
        Collect = 1,
        Autostart = 4,
        Stop = 5,
        MoreInfo = 2,
        BetInc = 6,
        BetDec = 7,
        Skip = 9
    }
}
