namespace PowerDiamonds.Objects
{
    /// <summary>
    /// This enum defines the kind of RespinDialogs
    /// </summary>
    public enum DialogBoxType
    {
        /// <summary>
        /// Player Has won an initial respin
        /// </summary>
        Respin,
        /// <summary>
        /// Player has won an additional respin during a respin game
        /// </summary>
        AdditionalRespin,
    }
}
