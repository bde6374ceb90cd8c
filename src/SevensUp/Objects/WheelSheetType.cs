namespace SevensUp.Objects {
	/// <summary>
	/// Wheel sheet type.
	/// </summary>
	public enum WheelSheetType {

		/// <summary>
		/// WheelCenter is 0; each later member counts up by one.
		/// </summary>
		WheelCenter,
		WheelField,
        WheelField_Hot,
		Arrow,
		ArrowHot,
		Font,
		FontGames,
		WinField
	}
}
