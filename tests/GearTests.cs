using System;
using CALNEVEL;
using Xunit;

namespace Tests
{
	// GearInstance: its stats from GlobalGearValues, its perks, and what it costs at the merchant, to upgrade and to reroll.
	[Collection("Game")]
	public class GearTests : IDisposable
	{
		public void Dispose()
		{
			Rules.Finish();
		}

		// gear def 3: a basic axe costing 40 (axes: 13 damage); def 40: a magical accessory showing DEX, with perk 6 of its own
		static GearInstance Gear(int defId, Rarity rarity, int level, int randomRoll, int perk1 = -1, int perk2 = -1)
		{
			GearInstance gear = new GearInstance { id = 1000000 + defId, gearDefId = defId, rarity = rarity, level = level, randomRoll = randomRoll, perk1DefId = perk1, perk2DefId = perk2, perk3DefId = -1 };
			Assert.NotNull(gear.GearDef);
			return gear;
		}

		[Fact]
		public void WeaponDamageGrowsWithRarityAndLevelWithinTheRolledRange()
		{
			Rules.NewPlayer();
			// rare: 13 * (1 + 0.15 * 2) = 16.9 at level 1, + 10% of that a level; the lowest roll gets 80% of it
			Assert.Equal(16.9f + 1.69f * 4, Gear(3, Rarity.Rare, 5, 100).attributes.GetAttributeValue(Attrib.Damage), 3);
			Assert.Equal((16.9f + 1.69f * 4) * 0.8f, Gear(3, Rarity.Rare, 5, 0).attributes.GetAttributeValue(Attrib.Damage), 3);
		}

		[Fact]
		public void LegendaryGearHasTheStatsOfMythicGear()
		{
			Rules.NewPlayer();
			Assert.Equal(Gear(3, Rarity.Mythic, 4, 60).attributes.GetAttributeValue(Attrib.Damage), Gear(3, Rarity.Legendary, 4, 60).attributes.GetAttributeValue(Attrib.Damage));
		}

		[Fact]
		public void PowerLevelEffectCapsTheLevelGearStatsCountFrom()
		{
			Player player = Rules.NewFighter();
			float atLevel2 = Gear(3, Rarity.Basic, 2, 100).attributes.GetAttributeValue(Attrib.Damage);
			Assert.True(player.AddStatusEffect(new StatusEffect(StatusEffectType.PowerLevel, player, 2)));
			Assert.Equal(atLevel2, Gear(3, Rarity.Basic, 9, 100).attributes.GetAttributeValue(Attrib.Damage));
		}

		[Fact]
		public void AccessoryRaisesTheAttributeItShows()
		{
			Rules.NewPlayer();
			// DEX accessories: 3, + 8% a level
			GearInstance ring = Gear(40, Rarity.Basic, 6, 100);
			Assert.Equal(3f + 0.24f * 5, ring.attributes.GetAttributeValue(Attrib.Dexterity), 3);
			Assert.Equal(0f, ring.attributes.GetAttributeValue(Attrib.Damage));
		}

		[Fact]
		public void GearPerkAddsItsValueGrowingWithTheGearLevel()
		{
			Rules.NewPlayer();
			// perk 2: +1 STR, + 0.5 a level
			Assert.Equal(2f, Gear(3, Rarity.Basic, 3, 50, 2).attributes.GetAttributeValue(Attrib.Strength));
		}

		[Fact]
		public void MultiplierPerkRaisesTheGearStatByPercent()
		{
			Rules.NewPlayer(Rules.DefFilesWith("GearPerkDefs", json =>
			{
				json["gearPerkDefs"][1]["attributes"][0]["attribute"] = (int)Attrib.Damage;
				json["gearPerkDefs"][1]["attributes"][0]["applyToGearAsMultiplier"] = true;
			}));
			float plain = Gear(3, Rarity.Basic, 1, 100).attributes.GetAttributeValue(Attrib.Damage);
			Assert.Equal(plain * 1.01f, Gear(3, Rarity.Basic, 1, 100, 2).attributes.GetAttributeValue(Attrib.Damage), 3);
		}

		[Fact]
		public void MerchantPriceGrowsWithLevelRarityAndRoll()
		{
			Rules.NewPlayer();
			// 40 + (5 - 1) * 8 * 2.5 (rare), + 20% of that growth times the roll
			GearInstance axe = Gear(3, Rarity.Rare, 5, 50);
			Assert.Equal(128, axe.GetMerchantBuyCost());
			Assert.Equal(2, axe.GetMerchantGemBuyCost());
		}

		[Fact]
		public void GearSellsForItsSellRateOfThePriceAndAtLeastOneGold()
		{
			Rules.NewPlayer();
			Assert.Equal(32, Gear(3, Rarity.Rare, 5, 50).GetGoldSellCost());
			Assert.Equal(1, Gear(200, Rarity.Basic, 1, 0).GetGoldSellCost());
		}

		[Fact]
		public void GearSellPriceNeedsAnOpenShop()
		{
			Rules.NewPlayer();
			ScreenShop.content = null;
			Assert.Equal(-1, Gear(3, Rarity.Rare, 5, 50).GetMerchantSellCost());
		}

		[Fact]
		public void UpgradeCostsHalfThePriceAndAtLeastOneGold()
		{
			Rules.NewPlayer();
			Assert.Equal(64, Gear(3, Rarity.Rare, 5, 50).GetUpgradeGoldCost());
			Assert.Equal(1, Gear(200, Rarity.Basic, 1, 0).GetUpgradeGoldCost());
		}

		[Fact]
		public void GearUpgradesUntilTheMaxLevelOrUpgradeCount()
		{
			Rules.NewPlayer();
			GearInstance axe = Gear(3, Rarity.Basic, 4, 50);
			Assert.True(axe.CanUpgrade());
			axe.upgradeLevel = 5;
			Assert.False(axe.CanUpgrade());
			axe.upgradeLevel = 0;
			axe.level = 5;
			Assert.False(axe.CanUpgrade());
		}

		[Fact]
		public void RerollCostsGemsForTheAddedPerksOnly()
		{
			Rules.NewPlayer();
			// perk 6 is the accessory's own; perk 3 (magical) was rolled onto it
			Assert.Equal(10, Gear(40, Rarity.Magical, 1, 50, 6, 3).GetPerkRerollGemCost());
		}
	}
}
