/*
 * Holds saved records for progress-based and mystery chests. ProgressChestInst and
 * MysteryChestInst act as collectables that share the ready background animation and the UI atlas.
 * A progress chest finds its chest definition on first use: it takes the event definition, then
 * that event's reward at index level. ChestDistanceEventInst follows an event through its reward
 * tiers, and level is the index of the next reward.
 */
using UnityEngine;
using System;

namespace CALNEVEL
{
	[System.Serializable]
	public class ProgressChestInst : ICollectable
	{
		public long id;
		public int eventId;
		public int level;
		
		//References set on runtime.
		private ChestDistanceEventDef _eventDef;	
		private ChestDistanceRewardDef _rewardDef;
		private ChestDef _chestDef;

		public ChestDef ChestDef { 
			get { 
				SetReferences();
				return _chestDef; 
			}
		}
		
		private void SetReferences()
		{
			// Only _eventDef is checked, because all three references are set together in this
			// block.
			if(_eventDef == null)
			{
				_eventDef = DefManager.GetChestDistanceEventDef(eventId);
				_rewardDef = _eventDef.distanceRewards[level];
				_chestDef = DefManager.GetChestDef(_rewardDef.chestDefId);
			}
		}
		
		public CollectableType GetCollectableType()
		{
			return CollectableType.ProgressChest;
		}

		public UIAnimationType GetBgAnimation()
		{
			return UIAnimationType.ChestReady;
		}

		public UIAtlas GetIconAtlas()
		{
			return Game.Def.uiAtlas;
		}

		public string GetIconName ()
		{
			SetReferences();
			return _chestDef.IconSpriteName;
		}
	}

	[System.Serializable]
	public class ChestDistanceEventInst
	{
		public int eventId;
		public int level;
		public float progress;
		public int endTimeUnix;

		private ChestDistanceEventDef _def;

		public ChestDistanceEventDef Def
		{
			get
			{
				if ( _def == null )
				{
					_def = DefManager.GetChestDistanceEventDef( eventId ); 
				}

				return _def;
			}
		}

		public bool Maxed
		{
			// Levels 0 to Length−1 each have a reward. For example, with 3 rewards, levels 0–2
			// still have one and level 3 is maxed.
			get { return level == Def.distanceRewards.Length; }
		}

		public ChestDistanceRewardDef CurrentReward
		{
			get { 
				// Returns null once maxed, so the array is never indexed out of range.
				return level < Def.distanceRewards.Length ? Def.distanceRewards[level] : null; 
			}
		}
	}
	
	[System.Serializable]
	public class MysteryChestsDropData
	{
		public int chestsRemaining;
		public int resetTimeUnix;
	}

	[System.Serializable]
	public class MysteryChestInst : ICollectable
	{
		public long id;
		public MysteryChestType chestType;
		public int guaranteedGold;
		public RewardDef[] rewards;

		public void Initialize()
		{
			// rewards must be non-null here, since every element is initialized in turn.
			for ( int i = 0; i < rewards.Length; ++i )
			{
				var reward = rewards[i];
				reward.Initialize();
			}
		}
		
		public bool IsValid()
		{
			// An id of zero or below marks a chest that is not valid.
			return id > 0;
		}

		public CollectableType GetCollectableType()
		{
			return CollectableType.MysteryChest;
		}

		public UIAnimationType GetBgAnimation()
		{
			return UIAnimationType.ChestReady;
		}

		public UIAtlas GetIconAtlas()
		{
			return Game.Def.uiAtlas;
		}

		public string GetIconName ()
		{
			return chestType == MysteryChestType.SuperMystery ? "chest_icon_mystery_super" : "chest_icon_mystery";
		}
	}
}
