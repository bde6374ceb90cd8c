namespace SevensUp.Objects {
	/// <summary>
	/// Dialog element.
	/// </summary>
	public enum DialogElement {
		/// <summary>
		/// Win is 0 and the default; End 1, Credits 2.
		/// </summary>
		Win,
		End,
		Credits
	}
}
