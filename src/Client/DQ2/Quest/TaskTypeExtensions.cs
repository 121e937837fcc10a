namespace CALNEVEL
{
	public static class TaskTypeExtensions
	{
		public static bool ImplicitlyOverall(this TaskType type)
		{
			switch (type)
			{
				case TaskType.LevelInClass:
				case TaskType.CompleteQuest:
				case TaskType.ObtainKeyItem:
					return true;
				default:
					return false;
			}
		}
	}
}
