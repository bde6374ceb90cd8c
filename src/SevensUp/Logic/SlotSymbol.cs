namespace SevensUp.Logic {
	/// <summary>
	/// Slot symbol.
	/// </summary>
	public enum SlotSymbol {
		/// <summary>
		/// Values follow declaration order from 0, so Blank is 5.
		/// </summary>
		Seven,
		Bell,
		Bar,
		Skull,
		Wild,
        Blank
	}
}
