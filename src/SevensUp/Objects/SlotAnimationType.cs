namespace SevensUp.Objects {
	/// <summary>
	/// Slot animation type.
	/// </summary>
	public enum SlotAnimationType {
		/// <summary>
		/// None is -1, so the rest start at 0: Seven 0, Cherry 7.
		/// </summary>
		None = -1,
		Seven,
		Bell,
		Melon,
		Grapes,
		Plum,
		Orange,
		Lemon,
		Cherry,
		Diamond,
		WinalertBorder,
		WinalertBorderLarge
	}
}
