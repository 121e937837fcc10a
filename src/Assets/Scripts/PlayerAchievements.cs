using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	public class PlayerAchievements
	{
		public class AchieveDictionary : Dictionary<int, PlayerAchievementInst>
		{
			public bool ContainsKey(Achieve achieve)
			{
				return ContainsKey((int)achieve);
			}
		}

		public AchieveDictionary achieveDic = new AchieveDictionary();

		public void Init(PlayerAchievementInst[] achievementData)
		{
			achieveDic = new AchieveDictionary();
			if (achievementData == null)
			{
				return;
			}
			for (int i = 0; i < achievementData.Length; i++)
			{
				PlayerAchievementInst inst = achievementData[i];
				if (!DefManager.IsAchieveDefDisabled(inst.achieveId))
				{
					inst.def = DefManager.GetAchieveDef(inst.achieveId);
					achieveDic[inst.achieveId] = inst;
				}
			}
		}

		public PlayerAchievementInst GetAchieve(int achieveId)
		{
			PlayerAchievementInst inst = null;
			achieveDic.TryGetValue(achieveId, out inst);
			return inst;
		}

		public PlayerAchievementInst GetAchieve(Achieve achieve)
		{
			return GetAchieve((int)achieve);
		}

		public void ModProgress(Achieve achieve, int amount = 1, bool setValue = false, UISubType showOnScreen = UISubType.None)
		{
			int achieveId = (int)achieve;
			if (DefManager.IsAchieveDefDisabled(achieveId))
			{
				return;
			}
			PlayerAchievementInst inst = GetAchieve(achieveId);
			if (inst == null)
			{
				PlayerAchievementDef def = DefManager.GetAchieveDef(achieveId);
				if (def == null)
				{
					return;
				}
				inst = new PlayerAchievementInst { achieveId = achieveId, def = def };
				achieveDic.Add(achieveId, inst);
			}

			int levelBefore = inst.ReachedLevel;
			int newProgress = setValue ? amount : inst.progress + amount;
			inst.progress = Math.Min(Math.Max(inst.progress, newProgress), inst.def.TotalProgress);

			if (inst.ReachedLevel > levelBefore)
			{
				PlatformManager.SubmitAchProgress(inst.def.platformId, inst.def.TotalProgress > 0 ? (float)inst.progress / inst.def.TotalProgress : 1f);
				UIAnimationType icon = inst.def.secret ? UIAnimationType.SecretAchievement : UIAnimationType.Achievement;
				UI.QueueEventOnScreen(LocalizationManager.GetText("ui_achievement_unlocked"), inst.def.Name, icon, 3, showOnScreen);
			}
		}

		public bool AreAnyAchievementsReadyToCollect(out PlayerAchievementInst achieve)
		{
			foreach (PlayerAchievementInst inst in achieveDic.Values)
			{
				if (inst.ReachedLevel > inst.rewardedLevel)
				{
					achieve = inst;
					return true;
				}
			}
			achieve = null;
			return false;
		}

		public int GetTotalAchievementLevels()
		{
			int total = 0;
			foreach (PlayerAchievementInst inst in achieveDic.Values)
			{
				total += inst.ReachedLevel;
			}
			return total;
		}
	}
}
