namespace PowerDiamonds.Objects
{
    /// <summary>
    /// Animation type
    /// </summary>
    public enum BonusAnimationType
    {
        /// <summary>
        /// Horizontal is the only member, so it is also the default (0).
        /// </summary>
        Horizontal
    }
}
