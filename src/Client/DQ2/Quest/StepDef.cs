using System;

namespace CALNEVEL
{
	[Serializable]
	public class StepDef
	{
		public int stepId;
		public QuestNotifier notifier = QuestNotifier.None;
		public TaskDef[] tasks;
		public RewardDef[] rewards;

		public TaskDef GetTaskById(int taskId)
		{
			for (int i = 0; i < tasks.Length; i++)
			{
				if (tasks[i].taskId == taskId)
				{
					return tasks[i];
				}
			}
			return null;
		}
	}
}
