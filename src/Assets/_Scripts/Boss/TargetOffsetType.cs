namespace CALNEVEL
{
	public enum TargetOffsetType
	{
		Basic,
		Random,
		RandomX,
		RandomY,
		RandomFlipX,
		RandomFlipY,
		RandomFlip,
	}
}
