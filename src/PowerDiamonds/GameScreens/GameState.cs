namespace PowerDiamonds.GameScreens
{
    /// <summary>
    /// The current modes for the game
    /// </summary>
    public enum GameState
    {
        /// <summary>
        /// Normal is 0 and so the default; members are numbered by position, so reordering changes
        /// their values.
        /// </summary>
        Normal,
        Choose,   //Player chooses a card to gamble on
        GambleCards,
        GameStarted,
        Collect,
        PayTable,
        RespinStart,
        RespinDialog,
        Respin,
        GambleCardsLoading,
        PayTableLoading,
        Exiting,
        RefillStarted,
        Refilling,
        Menu,
        MenuLoading,
        WinTournament,
        Tournament,
        TournamentLoading
    }
}
