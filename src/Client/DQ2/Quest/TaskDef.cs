using System;

namespace CALNEVEL
{
	[Serializable]
	public class TaskDef
	{
		public int taskId;
		public TaskType type;
		public int defId = -1;
		public int count = 1;
		public bool overall;
		public ItemTurnInDef turnInItems;
	}
}
