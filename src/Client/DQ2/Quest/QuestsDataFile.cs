using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	[Serializable]
	public class QuestsDataFile : BaseDataFile
	{
		public QuestDef[] quests;
		public QuestFlagDef[] nodeFlags;
		public QuestFlagDef[] dialogFlags;

		private Dictionary<int, QuestDef> _questLookup;
		private Dictionary<int, QuestFlagDef> _nodeFlagLookup;
		private Dictionary<int, QuestFlagDef> _dialogFlagLookup;
		private Dictionary<int, ItemTurnInDef> _itemTurnInLookup;
		private ItemTurnInDef[] _itemTurnIns;

		// builds the lookups; the item turn-ins are the ones the quests' tasks carry
		public void Initialize()
		{
			_questLookup = new Dictionary<int, QuestDef>();
			_itemTurnInLookup = new Dictionary<int, ItemTurnInDef>();
			List<ItemTurnInDef> itemTurnIns = new List<ItemTurnInDef>();
			for (int i = 0; i < quests.Length; i++)
			{
				QuestDef quest = quests[i];
				_questLookup[quest.questId] = quest;
				for (int s = 0; s < quest.allSteps.Count; s++)
				{
					TaskDef[] tasks = quest.allSteps[s].tasks;
					for (int t = 0; t < tasks.Length; t++)
					{
						ItemTurnInDef turnIn = tasks[t].turnInItems;
						if (tasks[t].type == TaskType.TurnInItem && turnIn != null && !_itemTurnInLookup.ContainsKey(turnIn.id))
						{
							_itemTurnInLookup.Add(turnIn.id, turnIn);
							itemTurnIns.Add(turnIn);
						}
					}
				}
			}
			_itemTurnIns = itemTurnIns.ToArray();

			_nodeFlagLookup = BuildFlagLookup(nodeFlags);
			_dialogFlagLookup = BuildFlagLookup(dialogFlags);
		}

		static Dictionary<int, QuestFlagDef> BuildFlagLookup(QuestFlagDef[] flags)
		{
			Dictionary<int, QuestFlagDef> lookup = new Dictionary<int, QuestFlagDef>();
			for (int i = 0; i < flags.Length; i++)
			{
				lookup[flags[i].id] = flags[i];
			}
			return lookup;
		}

		public QuestDef GetQuestById(int id)
		{
			QuestDef def;
			_questLookup.TryGetValue(id, out def);
			return def;
		}

		public ItemTurnInDef GetItemTurnInById(int id)
		{
			ItemTurnInDef def;
			_itemTurnInLookup.TryGetValue(id, out def);
			return def;
		}

		public ItemTurnInDef[] GetItemTurnIns()
		{
			return _itemTurnIns;
		}

		public QuestFlagDef GetNodeFlagById(int id)
		{
			QuestFlagDef def;
			_nodeFlagLookup.TryGetValue(id, out def);
			return def;
		}

		public QuestFlagDef GetDialogFlagById(int id)
		{
			QuestFlagDef def;
			_dialogFlagLookup.TryGetValue(id, out def);
			return def;
		}
	}
}
