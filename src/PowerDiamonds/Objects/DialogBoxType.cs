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
        /// <summary>
        /// The game screen's dialog of an initial respin (RespinCount 1)
        /// </summary>
        Bonusgame,
        /// <summary>
        /// The game screen's dialog of an additional respin (RespinCount > 1)
        /// </summary>
        Carnival,
    }
}
