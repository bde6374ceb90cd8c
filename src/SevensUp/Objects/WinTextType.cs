namespace SevensUp.Objects {
	/// <summary>
	/// Win text type.
	/// </summary>
	public enum WinTextType {
		/// <summary>
		/// FiveOfAKind is 0, BigWin 1, SuperBigWin 2, in order.
		/// </summary>
		FiveOfAKind,
		BigWin,
		SuperBigWin
	}
}
