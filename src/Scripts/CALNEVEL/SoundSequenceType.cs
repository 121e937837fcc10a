namespace CALNEVEL
{
	public enum SoundSequenceType
	{
		None,
		BattleBossFinalHit
	}
}
