namespace CALNEVEL
{
	public enum TaskType
	{
		DefeatMonsters,
		LevelInClass,
		CompleteQuest,
		ObtainKeyItem,
		ScoreInMinigame,
		FishingScore,
		TurnInItem,
		TravelToNode,
		TalkToNPC,
		CompleteDungeon
	}
}
