using System;
using System.Collections.Generic;
using CALNEVEL;
using UnityEngine;
using Xunit;

namespace Tests
{
	// CharacterClassInst: levels and xp (CharacterLevelDefs: 100 xp for level 2, 150 more for 3, ...; 20 at most), the
	// class's attributes, gear sets, and what its slots take. A new player is an adventurer, trained in swords.
	[Collection("Game")]
	public class CharacterClassTests : IDisposable
	{
		public void Dispose()
		{
			Rules.Finish();
		}

		static GearInstance Gear(long id, int defId, Rarity rarity, int level)
		{
			GearInstance gear = new GearInstance { id = 1000000 + id, gearDefId = defId, rarity = rarity, level = level, randomRoll = 50, perk1DefId = -1, perk2DefId = -1, perk3DefId = -1 };
			Assert.NotNull(gear.GearDef);
			return gear;
		}

		[Fact]
		public void XpPastALevelCarriesIntoTheNext()
		{
			Rules.NewPlayer();
			CharacterClassInst adventurer = PlayerManager.CurrentClassInst;
			Assert.True(adventurer.AddXp(100 + 150 + 10, Vector3.zero, 0, false, false));
			Assert.Equal(3, adventurer.level);
			Assert.Equal(10f, adventurer.currentXp);
			Assert.Equal(210f, adventurer.GetXpToNextLevel());
		}

		[Fact]
		public void XpStopsAtTheMaxLevel()
		{
			Rules.NewPlayer();
			CharacterClassInst adventurer = PlayerManager.CurrentClassInst;
			adventurer.level = 19;
			adventurer.AddXp(99999, Vector3.zero, 0, false, false);
			Assert.Equal(20, adventurer.level);
			Assert.Equal(0f, adventurer.currentXp);
			Assert.False(adventurer.AddXp(500, Vector3.zero, 0, false, false));
			Assert.Equal(0f, adventurer.currentXp);
		}

		[Fact]
		public void XpGainedGrowsWithTheXpRates()
		{
			Player player = Rules.NewPlayer();
			player.GetAttributes().AddRawBonus(new RawAttributeBonus(Attrib.XPRate, 50));
			player.GetAttributes().AddRawBonus(new RawAttributeBonus(Attrib.XPRateIncrease, 20));
			PlayerManager.AddXp(10, Vector3.zero, 0, false, false, false);
			Assert.Equal(18f, PlayerManager.CurrentClassInst.currentXp, 3);
		}

		[Fact]
		public void ClassAttributesGrowWithLevel()
		{
			Rules.NewPlayer();
			Attributes attributes = new Attributes();
			PlayerManager.CurrentClassInst.ApplyClassAttributes(attributes, 3);
			// health: 100, + 12 a level; critical chance: 5
			Assert.Equal(124f, attributes.GetAttributeValue(Attrib.Health));
			Assert.Equal(5f, attributes.GetAttributeValue(Attrib.CriticalChance));
		}

		[Fact]
		public void GearSetBonusNeedsEnoughPiecesOfTheSet()
		{
			Rules.NewPlayer();
			// set 1 (armor 21, helmet 31): two pieces give perk 7, 5 DEF + 1 a level of the pieces' average level
			GearInstance armor = Gear(1, 21, Rarity.Rare, 3);
			GearInstance helmet = Gear(2, 31, Rarity.Rare, 6);
			Attributes one = new Attributes();
			PlayerManager.CurrentClassInst.ApplyGearSetAttributeModifiers(one, new List<GearInstance> { armor });
			Assert.Equal(0f, one.GetAttributeValue(Attrib.Defense));
			Attributes two = new Attributes();
			PlayerManager.CurrentClassInst.ApplyGearSetAttributeModifiers(two, new List<GearInstance> { armor, helmet });
			Assert.Equal(8f, two.GetAttributeValue(Attrib.Defense));
		}

		[Fact]
		public void ClassUsesOnlyTheGearKindsItIsTrainedIn()
		{
			Rules.NewFighter();
			CharacterClassInst adventurer = PlayerManager.CurrentClassInst;
			Assert.True(adventurer.CanEquipGearSubtype(GearSubtype.Sword));
			Assert.False(adventurer.CanEquipGearSubtype(GearSubtype.Axe));
			Assert.True(adventurer.CanEquipGearSubtype(GearSubtype.Accessory));
		}

		[Fact]
		public void GearEquippedOrOfAnUntrainedKindCannotBeEquipped()
		{
			Rules.NewFighter();
			CharacterClassInst adventurer = PlayerManager.CurrentClassInst;
			string rule;
			Assert.False(adventurer.GetWeapon().CanEquip(adventurer, out rule));
			Assert.False(Gear(5, 3, Rarity.Basic, 1).CanEquip(adventurer, out rule));
			Assert.True(Gear(6, 2, Rarity.Magical, 1).CanEquip(adventurer, out rule));
		}

		[Fact]
		public void LegendaryPastTheLimitIsToldOff()
		{
			Rules.NewFighter();
			Game.def.maxLegendaryEquipment = 1;
			CharacterClassInst adventurer = PlayerManager.CurrentClassInst;
			GearInstance worn = Gear(7, 40, Rarity.Legendary, 1);
			PlayerManager.AddGearInstance(worn);
			adventurer.Equip(EquipSlotType.Accessory, 0, worn.id);
			string rule;
			Gear(8, 21, Rarity.Legendary, 1).CanEquip(adventurer, out rule);
			Assert.NotEqual(string.Empty, rule);
			Gear(9, 2, Rarity.Magical, 1).CanEquip(adventurer, out rule);
			Assert.Equal(string.Empty, rule);
		}

		[Fact]
		public void ItemSlotsAreTwoPlusThoseEarnedUpToFour()
		{
			Player player = Rules.NewFighter();
			CharacterClassInst adventurer = PlayerManager.CurrentClassInst;
			Assert.Equal(2, adventurer.GetNumberOfEquipSlots(EquipSlotType.Item));
			Assert.Equal(2, adventurer.GetNumberOfLockedSlots(EquipSlotType.Item));
			player.GetAttributes().AddRawBonus(new RawAttributeBonus(Attrib.AddItemSlot, 5));
			Assert.Equal(4, adventurer.GetNumberOfEquipSlots(EquipSlotType.Item));
		}

		[Fact]
		public void NothingMoreIsEquippedOnceTheSlotsAreFull()
		{
			Rules.NewFighter();
			CharacterClassInst adventurer = PlayerManager.CurrentClassInst;
			Assert.Equal(0, adventurer.TryEquip(EquipSlotType.Item, 0));
			Assert.Equal(1, adventurer.TryEquip(EquipSlotType.Item, 1));
			Assert.Equal(-1, adventurer.TryEquip(EquipSlotType.Item, 2));
			Assert.True(adventurer.IsEquipped(EquipSlotType.Item, 1, 1));
		}
	}
}
