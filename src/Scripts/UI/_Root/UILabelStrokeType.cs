namespace CALNEVEL
{
	// an outline colour of the UI style (UIStyle), applied to a label's effect by TinyLabel
	public enum UILabelStrokeType
	{
		Empty,
		Normal,
		Black,
		BlackNoGradient,
		BlackLarge,
		BlackLargeNoGradient,
		Outline_Black,
		white1,
		Gray,
		Grey30,
		Red,
		RedStroke,
		DarkGreen,
		Emerald,
		GearSetGreen,
		Blue,
		Brown,
		DarkBrown,
		DarkGoldStroke,
		DarkOverlayNoBlur,
		GreyOverlayNoBlur,
		RedOverlayNoBlur,
		RarityRare,
		RarityMagical,
		RarityMythic,
		rainbowOutlined2
	}
}
