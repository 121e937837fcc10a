/*
 * Sends gameplay events to Unity Analytics as custom events. Init creates one reusable MetricDef
 * for each MetricType, named by the enum's text. Every public helper takes that shared def through
 * GetDefCleared, which empties its parameters, then fills in event-specific values and calls one
 * of the private Submit overloads. Those overloads call Analytics.CustomEvent, with or without a
 * parameter dictionary. Some helpers build a composed event name, the type name plus a suffix, so
 * that related events are grouped under a few names.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

namespace CALNEVEL
{
	public static class MetricManager
	{
		/// <summary>
		/// Indexed by (int)MetricType, with one shared instance per type, so its parameters are
		/// overwritten on each submit.
		/// </summary>
		private static MetricDef[] metricData;
		
		/// <summary>
		/// Must run before any submit, because GetDefCleared indexes metricData directly.
		/// </summary>
		public static void Init()
		{
			int typeCount = 68;
			metricData = new MetricDef[typeCount];
			// Each index 0 to 67 is cast to MetricType, and its name becomes that value's
			// ToString, which is the event name sent later.
			for ( int i = 0; i < typeCount; ++i )
			{
				MetricDef def = metricData[i];
				MetricType type = (MetricType)i;
				if ( def == null )
				{
					def = new MetricDef();
					metricData[i] = def;
				}

				def.name = type.ToString();
				def.type = type;
			}
		}

		/// <summary>
		/// Classes not handled by the switch leave metricEvent null, and nothing is sent.
		/// </summary>
		public static void SubmitClassLevel(CharacterClass classType, int classLevelOneBased) {
			MetricType? metricEvent = null;
			switch ( classType )
			{
			case CharacterClass.Adventurer:
				metricEvent = MetricType.ProgressLevelAdventurer;
				break;
			case CharacterClass.Warrior:
				metricEvent = MetricType.ProgressLevelWarrior;
				break;
			case CharacterClass.Mage:
				metricEvent = MetricType.ProgressLevelMage;
				break;
			case CharacterClass.Rogue:
				metricEvent = MetricType.ProgressLevelRogue;
				break;
			}

			if ( metricEvent.HasValue ) {
				// Group in chunks of tens, so that metrics won't treat levels 1-10 as different events
				int zeroBasedClassLvl = Mathf.Max( classLevelOneBased - 1, 0 );
				int groupIdentifier = zeroBasedClassLvl / 10;
				Submit( metricEvent.Value, "LevelGroup", groupIdentifier );
			}
		} // SubmitClassLevel
		
		public static void SubmitModeStart(string modeName)
		{
			Submit( MetricType.ModeStarted, "ModeName", modeName );
		}

		/// <summary>
		/// For a step named P2_Open_Map, the event is "FTUE_P2" with Step set to "Open_Map",
		/// because only the first underscore splits. A step with no underscore logs an error and
		/// sends nothing.
		/// </summary>
		public static void SubmitFtue( FtueStep step )
		{
			const char PrefixSplitter = '_';

			// Extract the prefix and remove it from step's name
			string stepName = step.ToString();
			int prefixSplitter = stepName.IndexOf( PrefixSplitter );
			if ( prefixSplitter == -1 )
			{
				Debug.LogError( "Tut step " + step + " should start with the prefix P<number>_" );
				return;
			}
			string prefix = stepName.Substring( 0, prefixSplitter );
			stepName = stepName.Substring( prefixSplitter+1 ); // remove the underscore

			// Create a single metric for FTUE events so we don't have an unmanageable amount of analytics events/charts
			MetricDef def = GetDefCleared( MetricType.FTUE );
			def.parameters[ "Step" ] = stepName;

			// Use the prefix as a single event name
			string metricName = def.name + "_" + prefix;
			// Sent under the composed name rather than def.name, with the cleared def's dictionary
			// carrying only Step.
			Submit( metricName, def.parameters );
		} // SubmitFtue

		public static void SubmitDeath(MapNodeDef deathNode)
		{
			// Use the area id as a separate event name so we don't have an unmanagable amount of events / charts
			// due to node name variation
			MetricType deathMetricType = MetricType.BattleDeathNode;
			// With areaId 5, the event name becomes "BattleDeathNode_5", because the enum's text
			// is joined to the area id.
			string metricName = deathMetricType + "_" + deathNode.areaId;
			
			// Also include the node id as a parameter for more specific info
			MetricDef deathMetric = GetDefCleared( deathMetricType );
			deathMetric.parameters[ "NodeId" ] = deathNode.id;

			Submit( metricName, deathMetric.parameters );
		} // SubmitDeath

		public static void SubmitMerchantBought(string itemType)
		{
			MetricDef def = GetDefCleared( MetricType.MerchantBought );
			def.parameters[ "Type" ] = itemType;
			Submit( def );
		} // SubmitMerchantBought

		public static void SubmitMerchantSold(string itemType)
		{
			MetricDef def = GetDefCleared( MetricType.MerchantSold );
			def.parameters[ "Type" ] = itemType;
			Submit( def );
		} // SubmitMerchantSold

		public static void SubmitConvertGold(string goldType)
		{
			Submit( MetricType.GemsConvertGold, "Type", goldType );
		} // SubmitConvertGold

		/// <summary>
		/// Passing null parameters routes to the no-parameter CustomEvent call.
		/// </summary>
		public static void Submit(MetricType metricType)
		{
			MetricDef def = GetDefCleared( metricType );
			Submit( def.name, null );
		}

		public static void SubmitAchievement(PlayerAchievementInst inst)
		{
			MetricDef def = GetDefCleared( MetricType.AchievementRewarded );
			def.parameters[ "Level" ] = inst.rewardedLevel;
			Submit( def );
		} // SubmitAchievement

		public static void SubmitMiniGamePlay( MinigameDef def, bool paid=false, int gemAmount=0 )
		{
			MetricDef metricDef = GetDefCleared( MetricType.MiniGamePlay );
			metricDef.parameters[ "Type" ] = def.type.ToString();
			metricDef.parameters[ "PaidToPlay" ] = paid;
			// GemAmount is added only for paid plays, so free plays carry just Type and
			// PaidToPlay.
			if ( paid )
			{
				metricDef.parameters[ "GemAmount" ] = gemAmount;
			}
			Submit( metricDef );
		}

		public static void SubmitGearReroll( GearInstance inst )
		{
			MetricDef def = GetDefCleared( MetricType.GearReroll );
			def.parameters[ "Rarity" ] = inst.rarity.ToString();
			def.parameters[ "Lvl" ] = inst.level;
			def.parameters[ "UpgradeLvl" ] = inst.upgradeLevel;
			Submit( def );
		} // SubmitGearReroll

		public static void SubmitGearSell( GearInstance inst )
		{
			MetricDef def = GetDefCleared( MetricType.GearSell );
			def.parameters[ "Rarity" ] = inst.rarity.ToString();
			def.parameters[ "Lvl" ] = inst.level;
			Submit( def );
		} // SubmitGearSell
		
		public static void SubmitIAPChestShown( IAPShopChestInst inst )
		{
			MetricDef def = GetDefCleared( MetricType.IAPChestPresented );
			def.parameters[ "Rarity" ] = inst.ChestDef.rarity.ToString();
			def.parameters[ "Currency" ] = inst.GetIAPShopCurrencyType().ToString();
			def.parameters[ "Cost" ] = inst.GetIAPShopCost().ToString();
			Submit( def );
		} // SubmitIAPChestShown

		/// <summary>
		/// The event type defaults to DistChestPresented. Callers can reuse this helper for other
		/// chest events and attach rewards when they have them.
		/// </summary>
		public static void SubmitProgressChest( ProgressChestInst inst, MetricType type=MetricType.DistChestPresented, RewardData reward=null )
		{
			MetricDef def = GetDefCleared( type );
			def.parameters[ "Level" ] = inst.level;
			if ( reward != null )
			{
				AttachRewardsGiven( def, reward );
			}
			Submit( def );
		} // SubmitProgressChest

		public static void SubmitMysteryChest( MysteryChestInst inst, MetricType type=MetricType.MystChestPresented, RewardData reward=null )
		{
			MetricDef def = GetDefCleared( type );
			def.parameters[ "Type" ] = inst.chestType.ToString();
			// The reward may be null, because AttachRewardsGiven returns without adding anything
			// in that case.
			AttachRewardsGiven( def, reward );
			Submit( def );
		} // SubmitMysteryChest
		
		public static void SubmitMysteryChestBonusRewarded( MysteryChestInst inst, bool adWatched, RewardData reward )
		{
			MetricDef def = GetDefCleared( MetricType.MystChestBonusRewarded );
			def.parameters[ "AdWatched" ] = adWatched.ToString();
			def.parameters[ "Type" ] = inst.chestType.ToString();
			AttachRewardsGiven( def, reward );
			Submit( def );
		} // SubmitMysteryChestBonusRewarded

		public static void SubmitMysteryChestRewardsPresented( MysteryChestInst inst, RewardDef[] rewards )
		{
			MetricDef def = GetDefCleared( MetricType.MystChestRewardPresented );
			def.parameters[ "Type" ] = inst.chestType.ToString();
			AttachRewardsShown( def, rewards );
			Submit( def );
		} // SubmitMysteryChestRewardsPresented

		public static void SubmitMysteryChestWatchAd( MysteryChestInst inst, RewardDef[] rewards )
		{
			MetricDef def = GetDefCleared( MetricType.MystChestWatchAd );
			def.parameters[ "Type" ] = inst.chestType.ToString();
			AttachRewardsShown( def, rewards );
			Submit( def );
		} // SubmitMysteryChestWatchAd

		public static void SubmitRewardsGiven( MetricType type, RewardData reward )
		{
			MetricDef def = GetDefCleared( type );
			AttachRewardsGiven( def, reward );
			Submit( def );
		} // SubmitRewardsGiven

		public static void SubmitIAPItemPurchase( MetricType type, ItemDef item, RewardData reward )
		{
			MetricDef def = GetDefCleared( type );
			def.parameters[ "Currency" ] = item.currencyType.ToString();
			def.parameters[ "Rarity" ] = item.rarity.ToString();
			AttachRewardsGiven( def, reward );
			Submit( def );
		} // SubmitIAPItemPurchase

		/// <summary>
		/// Adds one caller-chosen parameter beside any reward fields; a paramName such as
		/// "Reward_Gold" would be overwritten by the reward value.
		/// </summary>
		public static void SubmitRewardsGiven( MetricType type, string paramName, object paramValue, RewardData reward )
		{
			MetricDef def = GetDefCleared( type );
			def.parameters[ paramName ] = paramValue;
			AttachRewardsGiven( def, reward );
			Submit( def );
		} // SubmitRewardsGiven

		/// <summary>
		/// Adds only the fields that carry something: gems, gold or xp above zero, and non-empty
		/// item or gear arrays. Items and gear are sent as counts, not contents. For example, gems
		/// 0 and gold 50 add only Reward_Gold=50.
		/// </summary>
		public static void AttachRewardsGiven( MetricDef metricDef, RewardData reward )
		{
			if ( reward == null )
			{
				return;
			}

			if ( reward.gems > 0 )
			{
				metricDef.parameters[ "Reward_Gems" ] = reward.gems;
			}
			if ( reward.gold > 0 )
			{
				metricDef.parameters[ "Reward_Gold" ] = reward.gold;
			}
			if ( reward.xp > 0 )
			{
				metricDef.parameters[ "Reward_Xp" ] = reward.xp;
			}
			if ( reward.items != null && reward.items.Length > 0 )
			{
				metricDef.parameters[ "Reward_Items" ] = reward.items.Length;
			}
			if ( reward.gear != null && reward.gear.Length > 0 )
			{
				metricDef.parameters[ "Reward_Gear" ] = reward.gear.Length;
			}
		} // AttachRewardsGiven

		/// <summary>
		/// Keys use the array index, so null entries leave gaps: rewards of A, null, B produce keys
		/// ending in _0 and _2.
		/// </summary>
		public static void AttachRewardsShown( MetricDef metricDef, RewardDef[] rewards )
		{
			for ( int i = 0; i < rewards.Length; ++i )
			{
				RewardDef reward = rewards[ i ];
				if ( reward == null )
				{
					continue;
				}

				metricDef.parameters[ "Reward_Type_" + i ] = reward.rewardType.ToString();
				metricDef.parameters[ "Reward_Amount_" + i ] = reward.amount;
			}
		} // AttachRewardsShown

		/// <summary>
		/// Shortcut for events with exactly one parameter.
		/// </summary>
		public static void Submit( MetricType metricType, string paramName, object paramValue )
		{
			MetricDef def = GetDefCleared( metricType );
			def.parameters[ paramName ] = paramValue;
			Submit( def );
		}

		private static void Submit( MetricDef metricDef )
		{
			Submit( metricDef.name, metricDef.parameters );
		} // Submit

		private static void Submit( string metricName, Dictionary<string, object> parameters )
		{
			// An empty dictionary is treated the same as null, so events without parameters use
			// the plain overload.
			bool hasParameters = (!parameters.IsNullOrEmpty());
			if ( hasParameters )
			{
				Analytics.CustomEvent( metricName, parameters );
			}
			else
			{
				Analytics.CustomEvent( metricName ); // override with no param version to avoid an extra dictionary copy
			}
		} // Submit

		/// <summary>
		/// Returns the same instance every time for a type, so a caller must finish filling and
		/// submitting it before the same type is requested again.
		/// </summary>
		private static MetricDef GetDefCleared( MetricType type )
		{
			MetricDef def = metricData[ (int)type ];
			def.parameters.Clear();
			return def;
		} // GetDefCleared
	}
}
