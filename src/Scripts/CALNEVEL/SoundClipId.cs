namespace CALNEVEL
{
	// ids of sound clips that defs store as SoundFXType
	public static class SoundClipId
	{
		public const SoundFXType NONE = SoundFXType.None;
	}
}
