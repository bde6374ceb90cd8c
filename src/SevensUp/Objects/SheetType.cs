namespace SevensUp.Objects {
	/// <summary>
	/// Sheet type.
	/// </summary>
	public enum SheetType {

        //Spiner results
		Tower = 14,
		/// <summary>
		/// Numbering starts at 14 with Tower, so Titel is 15 and each later member one more;
		/// inserting a member shifts everything after it.
		/// </summary>
		Titel,
		Tower_Hot2,
		TowerFont,	//I Can`t delete this constant because it store the action type for visual elements
		TowerFont_Hot,	//I Can`t delete this constant because it store the action type for visual elements
		TowerArrow,
		TowerArrow_Hot,
		TopLevel,	//I Can`t delete this constant because it store the action type for visual elements
		TopLevel_Hot,	//I Can`t delete this constant because it store the action type for visual elements

		//Game screen
		ReelCage,
		Background,

        //Jackpot
        JackpotWidget, //SN_JACKPOT_BACKGROUND
        JackpotButton, //not used
        FontJackpot, //SN_FONT_JACKPOT

        //Tower
        TowerBorder, //SN_TOWER_BORDER
        TowerTopField, //SN_TOWER_TOP_FIELD
        TowerTopField_Hot, //SN_TOWER_TOP_FIELD_HOT

        Icon_Seven,
        Icon_Bell,
        Icon_Bar,

        Skull_Info
	}
}
