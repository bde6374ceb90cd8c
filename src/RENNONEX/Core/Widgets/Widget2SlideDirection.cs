/*
 * The numbering is the reverse of SlideDirection's: Horizontal is 0 here but 1 there.
 */
namespace RENNONEX.Core.Widgets
{
    public enum Widget2SlideDirection
    {
        Horizontal,
        Vertical
    }
}
