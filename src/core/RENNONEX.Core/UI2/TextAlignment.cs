namespace RENNONEX.Core.UI2
{
    public enum TextAlignment
    {
        taLeft,
        taCenter,
        taRight
    }
}
