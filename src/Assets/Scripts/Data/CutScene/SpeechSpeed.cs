namespace CALNEVEL
{
	// how fast a character's lines are typed out
	public enum SpeechSpeed
	{
		Slow = 0,
		Medium,
		Fast
	}
}
