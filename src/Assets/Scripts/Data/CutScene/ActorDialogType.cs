namespace CALNEVEL
{
	// The kinds of a cutscene line as the cutscene names them: an Immediate line flows on by itself, without waiting
	// for the player.
	public static class ActorDialogType
	{
		public const DialogType Immediate = DialogType.FlowText;
	}
}
