/*
 * Left and Right are pinned to the numbers 0 and 1.
 */
namespace RENNONEX.Core.Widgets
{
    public enum NavigatorDirection
    {
        Left = 0,
        Right = 1
    }
}
