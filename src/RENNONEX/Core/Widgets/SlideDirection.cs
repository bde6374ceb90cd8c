namespace RENNONEX.Core.Widgets
{
    /// <summary>
    /// Richtung der aufoz. Effekte
    /// </summary>
    public enum SlideDirection
    {
        /// <summary>
        /// Vertical is 0 here, unlike Widget2SlideDirection, where Horizontal is 0.
        /// </summary>
        SlideVertical = 0,
        SlideHorizontal = 1
    }
}
