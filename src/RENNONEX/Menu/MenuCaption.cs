/*
 * Menu headings, fixed to the numbers 0 to 5 in declaration order.
 */
namespace RENNONEX.Menu
{
    public enum MenuCaption
    {
        Settings = 0,
        Quit = 1,
        BuyingCoins = 2,
        LeveledUp = 3,
        ReturnToLobby = 4,
        Tournament = 5
    }
}
