/*
 * Lists the phases of the game screen, from normal play through gamble, refill, menu, wheel,
 * jackpot, ad break and big win.
 */
namespace SevensUp.GameScreens {
	/// <summary>
	/// Game state.
	/// </summary>
	public enum GameState {
		Normal,
		Choose,
		GambleCards,
		GameStarted,
		Collect,
		GambleCardsLoading,
		Exiting,
		RefillStarted,
		Refilling,
		Menu,
		MenuLoading,
		TopWin,
		WheelStart,
		WheelLoading,
		Wheel,
		WheelEnd,
		JackpotCollect,
		JackpotFinish,
		AdBreakStart,
		AdBreakShowing,
		BigWinLoading,
	}
}
