namespace CALNEVEL
{
	// a text colour of the UI style (UIStyle), applied to a label by TinyLabel
	public enum UILabelColorType
	{
		None,
		Default,
		White,
		white1,
		OffWhite,
		Gray,
		Grey2,
		Red,
		Green,
		GearSetGreen,
		LightBlue,
		Yellow,
		Orange,
		GameGold,
		LinkBlueUnVisited,
		LinkBlueVisited,
		RarityRare,
		RarityMagical,
		RarityMythic,
		rainbowOutlined2
	}
}
