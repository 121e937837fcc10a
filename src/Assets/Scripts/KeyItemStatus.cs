namespace CALNEVEL
{
	public static class KeyItemStatus
	{
		public const int Locked = 0;
		public const int Unlocked = 1;
		public const int Active = Unlocked;
	}
}
