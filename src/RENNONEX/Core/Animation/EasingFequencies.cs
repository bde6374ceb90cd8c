namespace RENNONEX.Core.Animation
{
    /// <summary>
    /// Directions for TimeBasedAnimation.Start
    /// </summary>
    public static class EasingFequencies
    {
        /// <summary>
        /// Runs once from 0 up to 1.
        /// </summary>
        public const int SingleUp = 1;
    }
}
