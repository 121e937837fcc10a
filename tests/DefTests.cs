using System;
using System.Collections.Generic;
using System.Linq;
using CALNEVEL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
	// DefManager's lookups and rules over the def files the game ships (src/DefFiles), loaded as Game.Init loads them.
	[Collection("Game")]
	public class DefTests : IDisposable
	{
		public void Dispose()
		{
			Rules.Finish();
		}

		[Fact]
		public void DisabledItemIsLeftOutOfTheLookupAndKnownAsDisabled()
		{
			Rules.LoadDefs(Rules.DefFilesWith("ItemDefs", json => json["itemDefs"][1]["disabled"] = true));
			Assert.Null(DefManager.GetItemDef(1));
			Assert.True(DefManager.IsItemDisabled(1));
			Assert.NotNull(DefManager.GetItemDef(2));
			Assert.False(DefManager.IsItemDisabled(2));
		}

		[Fact]
		public void DisabledAbilityIsLeftOutOfItsClassAbilities()
		{
			Rules.LoadDefs(Rules.DefFilesWith("AbilityDefs", json => json["classAbilities"][0]["availableAbilities"][0]["disabled"] = true));
			List<AvailableAbilityDef> abilities = DefManager.GetAbilitiesForClass(CharacterClass.Adventurer);
			Assert.DoesNotContain(abilities, a => a.abilityDefId == 0);
			Assert.NotEmpty(abilities);
		}

		[Fact]
		public void ClassOutsideTheClassRangeHasNoDef()
		{
			Rules.LoadDefs();
			Assert.Null(DefManager.GetCharacterDefForClass(CharacterClass.Count));
			Assert.Null(DefManager.GetCharacterDefForClass((CharacterClass)(-1)));
			Assert.Equal(CharacterClass.Adventurer, DefManager.GetCharacterDefForClass(CharacterClass.Adventurer).id);
		}

		[Fact]
		public void GearPerkUnlockValueIsThatOfThePerkRarityAndUnlockType()
		{
			Rules.LoadDefs();
			// perk 3: magical, unlocked by type 1 (MagicValue 50); perk 5: rare, type 0 (RareValue 500)
			Assert.Equal(50f, DefManager.GetGearPerkUnlockValue(3));
			Assert.Equal(500f, DefManager.GetGearPerkUnlockValue(5));
		}

		[Fact]
		public void UnknownGearPerkNeedsTheInvalidUnlockValue()
		{
			Rules.LoadDefs();
			Assert.Equal(1000f, DefManager.GetGearPerkUnlockValue(12345));
		}

		[Fact]
		public void LevelModifierIsThatOfTheHighestLevelDifferenceReached()
		{
			Rules.LoadDefs();
			Assert.Equal(0f, DefManager.GetMonsterDamageMultiplier(2));
			Assert.Equal(0.1f, DefManager.GetMonsterDamageMultiplier(3));
			Assert.Equal(0.1f, DefManager.GetMonsterDamageMultiplier(5));
			Assert.Equal(0.25f, DefManager.GetMonsterDamageMultiplier(40));
		}

		[Fact]
		public void LowerLevelMonsterTakesTheNegativeModifiers()
		{
			Rules.LoadDefs();
			Assert.Equal(-0.1f, DefManager.GetMonsterDamageMultiplier(-4));
			Assert.Equal(-0.2f, DefManager.GetMonsterDamageReduction(-6));
			Assert.Equal(-0.5f, DefManager.GetMonsterLootIncrementModifier(-9));
		}

		[Fact]
		public void MonsterAbovePlayerLevelGivesBonusXpUpToTheCap()
		{
			Rules.NewPlayer();
			// tier 0: 5 xp + 0.5 a level; +5% a level above the player's, at most +50%
			Assert.Equal((5f + 1.5f) * 1.1f, DefManager.GetMonsterXpReward(MonsterTier.Tier1, 3), 3);
			Assert.Equal((5f + 15f) * 1.5f, DefManager.GetMonsterXpReward(MonsterTier.Tier1, 30), 3);
		}

		[Fact]
		public void MonsterBelowPlayerLevelGivesLessXpDownToTheCap()
		{
			Rules.NewPlayer();
			PlayerManager.CurrentClassInst.level = 3;
			Assert.Equal((5f + 1f) * 0.9f, DefManager.GetMonsterXpReward(MonsterTier.Tier1, 2), 3);
			PlayerManager.CurrentClassInst.level = 50;
			Assert.Equal((5f + 0.5f) * 0.1f, DefManager.GetMonsterXpReward(MonsterTier.Tier1, 1), 3);
		}

		[Fact]
		public void GemCostOfGoldIsRoundedAndAtLeastOne()
		{
			Rules.LoadDefs();
			// 0.01 gem a gold piece
			Assert.Equal(13, DefManager.GetGemCostForGoldAmount(1260));
			Assert.Equal(1, DefManager.GetGemCostForGoldAmount(10));
		}

		[Fact]
		public void GoldBundleSoldInTheStoreIsOfferedOnlyOnceIAPIsUp()
		{
			Rules.NewGame(Rules.DefFilesWith("IAPShopDefs", json => json["goldItems"][0]["identifier"] = "com.example.gold1"));
			Assert.DoesNotContain(DefManager.GetIAPShopGoldItems(), i => i.id == 1);
			Assert.Contains(DefManager.GetIAPShopGoldItems(), i => i.id == 2);
			bool ready = false;
			UnityServices.Init(null, null, () => ready = true, error => ready = true);
			Rules.Wait(() => ready);
			Assert.Contains(DefManager.GetIAPShopGoldItems(), i => i.id == 1);
		}

		[Fact]
		public void KeyItemsOfACategoryAreInCategoryOrder()
		{
			Rules.LoadDefs(Rules.DefFilesWith("KeyItemDefs", json =>
			{
				JToken first = json["defs"][1];
				first.Remove();
				((JArray)json["defs"]).Add(first);
			}));
			Assert.Equal(new int[] { 1, 2 }, DefManager.keyItemCategories[KeyItemCategory.Wallet].Select(d => d.id));
		}

		[Fact]
		public void DefaultChestEventRunsWhenNoOtherIsOn()
		{
			Rules.NewPlayer();
			Assert.Equal(0, DefManager.GetCurrentChestEventDef().id);
		}

		[Fact]
		public void ChestEventOnNowRunsInsteadOfTheDefault()
		{
			Rules.NewPlayer(Rules.DefFilesWith("ChestDefs", json => ((JArray)json["chestEventDefs"]).Add(JObject.Parse(
				"{ 'id': 5, 'isDefault': false, 'startTime': { 'year': 2000 }, 'endTime': { 'year': 2200 }, 'distanceRewards': [] }"))));
			Assert.Equal(5, DefManager.GetCurrentChestEventDef().id);
		}

		[Fact]
		public void AreaWithoutEmberprintSettingsTakesTheFallbackForThatArea()
		{
			Rules.LoadDefs();
			EmberprintSettingsDef settings = DefManager.GetEmberprintSettings(77);
			Assert.Equal(DefManager.globalPlayerDataFile.fallbackEmberprintSettings.cost, settings.cost);
			Assert.Equal(77, (int)settings.areaId);
		}

		[Fact]
		public void ForgeCostGrowsWithLevelRoundedUp()
		{
			Rules.LoadDefs();
			BlacksmithForgeDef forge = DefManager.blacksmithDefFile.GetDef(1).GetForgeDef(2);
			// 500 gold + 50 a level; 10 of item 50 + 1 a level, 2 of item 51 + 0.2 a level
			Assert.Equal(700, forge.GetCost(5));
			Assert.Equal(3, forge.tradeInItems[1].GetItemAmount(4));
			Assert.Equal(1920, forge.GetTradeTimeSeconds(3));
		}

		[Fact]
		public void ForgeSpeedUpCostsAtLeastOneGem()
		{
			Rules.LoadDefs();
			Assert.Equal(1, DefManager.blacksmithDefFile.GetSpeedUpGemCost(1));
			Assert.Equal(2, DefManager.blacksmithDefFile.GetSpeedUpGemCost(601));
		}

		[Fact]
		public void ShopOffersTheNextWalletAndInventoryExpansionUntilTheLast()
		{
			Rules.NewPlayer();
			// wallets: key items 1, 2 (offer 1); inventory expansions: 30 (offer 2), 31 (offer 3)
			Assert.Equal(new[] { 1, 2 }, DefManager.GetIAPExpansions().Select(e => ((IAPShopKeyItemDef)e).id));
			PlayerManager.keyItems.AddKeyItem(new KeyItemInst { keyItemId = 30 });
			Assert.Equal(new[] { 1, 3 }, DefManager.GetIAPExpansions().Select(e => ((IAPShopKeyItemDef)e).id));
			PlayerManager.keyItems.AddKeyItem(new KeyItemInst { keyItemId = 2 });
			PlayerManager.keyItems.AddKeyItem(new KeyItemInst { keyItemId = 31 });
			Assert.Empty(DefManager.GetIAPExpansions());
		}
	}
}
