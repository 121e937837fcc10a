using System;

namespace CALNEVEL
{
	[Serializable]
	public class QuestStepSpawnables
	{
		public int questId;
		public int stepId;
		public Spawnables spawnables;
	}
}
