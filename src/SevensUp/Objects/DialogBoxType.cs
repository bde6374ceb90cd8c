namespace SevensUp.Objects {
	/// <summary>
	/// Dialog box type.
	/// </summary>
	public enum DialogBoxType {
		/// <summary>
		/// Respin is 0, so it is the default value.
		/// </summary>
		Respin,
		AdditionalRespin
	}
}
