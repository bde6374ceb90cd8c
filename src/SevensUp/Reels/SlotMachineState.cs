namespace SevensUp.Reels {
	/// <summary>
	/// Slot machine state.
	/// </summary>
	public enum SlotMachineState {
		/// <summary>
		/// Ready is 0, so an unset state reads as Ready.
		/// </summary>
		Ready,
        Starting,
        Spinning,
		Finished,
        Animation
	}
}
