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

		public static bool SupportsCount(this TaskType type)
		{
			switch (type)
			{
				case TaskType.DefeatMonsters:
				case TaskType.LevelInClass:
				case TaskType.ScoreInMinigame:
				case TaskType.FishingScore:
				case TaskType.CompleteDungeon:
					return true;
				default:
					return false;
			}
		}
	}
}
