using System.Collections.Generic;

namespace CALNEVEL
{
	public class KeyItems
	{
		public const int RescueDash = 0;

		public Dictionary<int, KeyItemInst> keyItemDic = new Dictionary<int, KeyItemInst>();

		public void Init(KeyItemInst[] keyItemData)
		{
			keyItemDic = new Dictionary<int, KeyItemInst>();
			if (keyItemData == null)
			{
				return;
			}
			for (int i = 0; i < keyItemData.Length; ++i)
			{
				KeyItemInst inst = keyItemData[i];
				inst.Initialize();
				keyItemDic[inst.keyItemId] = inst;
			}
		}

		public bool HasKeyItem(int keyItemId)
		{
			return keyItemDic.ContainsKey(keyItemId);
		}

		public KeyItemInst GetInst(int keyItemId)
		{
			KeyItemInst inst = null;
			keyItemDic.TryGetValue(keyItemId, out inst);
			return inst;
		}

		public void AddKeyItem(KeyItemInst inst)
		{
			if (inst == null || inst.keyItemId < 0)
			{
				return;
			}
			inst.Initialize();
			keyItemDic[inst.keyItemId] = inst;
			QuestManager.AddQuestProgress(TaskType.ObtainKeyItem, inst.keyItemId);
		}

		public void AddKeyItemToPlayer(KeyItemInst inst)
		{
			inst.isNew = true;
			AddKeyItem(inst);
		}

		public bool HasNewKeyItem()
		{
			foreach (KeyItemInst inst in keyItemDic.Values)
			{
				if (inst.isNew)
				{
					return true;
				}
			}
			return false;
		}

		public KeyItemInst BestItemInCategory(KeyItemCategory category)
		{
			KeyItemInst best = null;
			foreach (KeyItemInst inst in keyItemDic.Values)
			{
				KeyItemDef def = inst.Def;
				if (def != null && def.category == category && (best == null || best.Def.categoryPosition < def.categoryPosition))
				{
					best = inst;
				}
			}
			return best;
		}

		public KeyItemDef FirstInCategory(KeyItemCategory category)
		{
			KeyItemDef first = null;
			foreach (KeyItemDef def in DefManager.keyItemDefs.Values)
			{
				if (def.category == category && (first == null || def.categoryPosition < first.categoryPosition))
				{
					first = def;
				}
			}
			return first;
		}

		public KeyItemDef LastInCategory(KeyItemCategory category)
		{
			KeyItemDef last = null;
			foreach (KeyItemDef def in DefManager.keyItemDefs.Values)
			{
				if (def.category == category && (last == null || def.categoryPosition > last.categoryPosition))
				{
					last = def;
				}
			}
			return last;
		}

		public KeyItemDef NextInCategory(KeyItemCategory category, int categoryPosition)
		{
			KeyItemDef next = null;
			foreach (KeyItemDef def in DefManager.keyItemDefs.Values)
			{
				if (def.category == category && def.categoryPosition > categoryPosition && (next == null || def.categoryPosition < next.categoryPosition))
				{
					next = def;
				}
			}
			return next;
		}

		public bool HasPreviousInCategory(KeyItemInst inst)
		{
			KeyItemDef def = inst.Def;
			if (def == null || def.category == KeyItemCategory.None)
			{
				return true;
			}
			KeyItemDef previous = null;
			foreach (KeyItemDef other in DefManager.keyItemDefs.Values)
			{
				if (other.category == def.category && other.categoryPosition < def.categoryPosition && (previous == null || other.categoryPosition > previous.categoryPosition))
				{
					previous = other;
				}
			}
			return previous == null || HasKeyItem(previous.id);
		}
	}
}
