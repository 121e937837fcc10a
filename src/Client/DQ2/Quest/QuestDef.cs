using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	[Serializable]
	public class QuestDef
	{
		public int questId;
		public bool disabled;
		public bool repeatable;
		public List<StepDef> allSteps;

		public string LocalizedName { get { return LocalizationManager.GetText("quest_name_" + questId); } }

		public StepDef GetStepById(int stepId)
		{
			for (int i = 0; i < allSteps.Count; i++)
			{
				if (allSteps[i].stepId == stepId)
				{
					return allSteps[i];
				}
			}
			return null;
		}
	}
}
