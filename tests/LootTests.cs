using System;
using System.Collections.Generic;
using System.Linq;
using CALNEVEL;
using UnityEngine;
using Xunit;

namespace Tests
{
	// LootTableData: the tables of src/DefFiles/LootTableData.json as Init sorts them, and the rolls the drops come from.
	[Collection("Game")]
	public class LootTests : IDisposable
	{
		public void Dispose()
		{
			Rules.Finish();
		}

		static LootTable Table(params Item[] items)
		{
			return new LootTable { reqMonsterLevel = false, reqRandomTierRoll = false, items = new List<Item>(items) };
		}

		static MonsterDef Monster(int id, MonsterRarity rarity)
		{
			MonsterDef def = ScriptableObject.CreateInstance<MonsterDef>();
			def.id = id;
			def.rarity = rarity;
			return def;
		}

		static List<Item> Roll(LootTable table, MonsterDef monster, bool randomTierRoll = false)
		{
			List<Item> rolled = new List<Item>();
			Game.lootTableData.TableRoll(table, ref rolled, Game.player, monster, null, true, randomTierRoll);
			return rolled;
		}

		[Fact]
		public void InitFindsTheTablesOfEachMonsterRarityByName()
		{
			Rules.LoadDefs();
			LootTableData data = Game.lootTableData;
			Assert.Equal(4, data.itemTablesOfMonsterRarity[MonsterRarity.Boss].id);
			Assert.Equal(3, data.dropletTablesOfMonsterRarity[MonsterRarity.Elite].id);
			Assert.Null(data.gearTablesOfMonsterRarity[MonsterRarity.Basic]);
			Assert.False(data.gearTablesOfMonsterRarity.ContainsKey(MonsterRarity.Other));
		}

		[Fact]
		public void InitGathersTheTablesAppliedToEachMonsterAndArea()
		{
			Rules.LoadDefs();
			Assert.Equal(new int[] { 6 }, Game.lootTableData.enemyTablesById[2].Select(t => t.id));
			Assert.Equal(new int[] { 7 }, Game.lootTableData.areaTablesById[5].Select(t => t.id));
			Assert.False(Game.lootTableData.enemyTablesById.ContainsKey(1));
		}

		[Fact]
		public void GearDropWeightsAreInterpolatedBetweenTheRowsAroundThePlayerLevel()
		{
			Rules.LoadDefs();
			// tier 1 rows: level 1 (90, 10, 0), level 20 (70, 25, 5)
			MonsterTierRandomDropRow row = Game.lootTableData.GetMonsterTierRandomDropTable(MonsterTier.Tier1).GetDropRowForLevel(10);
			Assert.Equal(new int[] { 81, 17, 2, 0, 0 }, new int[] { row.basicWeight, row.magicalWeight, row.rareWeight, row.mythicWeight, row.legendaryWeight });
		}

		[Fact]
		public void GearDropWeightsPastTheLastRowAreThoseOfTheLastRow()
		{
			Rules.LoadDefs();
			MonsterTierRandomDropRow row = Game.lootTableData.GetMonsterTierRandomDropTable(MonsterTier.Tier1).GetDropRowForLevel(60);
			Assert.Equal(new int[] { 70, 25, 5 }, new int[] { row.basicWeight, row.magicalWeight, row.rareWeight });
		}

		[Fact]
		public void GeneratedGearTableLeavesOutTheRaritiesThatCannotDrop()
		{
			Rules.LoadDefs();
			LootTable table = Game.lootTableData.GenerateLootTableForMonsterTierAndPlayerLevel(MonsterTier.Tier1, 1);
			Assert.Equal(new LootItemTypes[] { LootItemTypes.gearCommon, LootItemTypes.gearMagic }, table.items.Select(i => i.type));
			Assert.Equal(100, table.totalRange);
		}

		[Fact]
		public void TableForSomeMonstersPassesOnlyForThem()
		{
			Rules.LoadDefs();
			LootTable goblinTooth = Game.lootTableData.GetTableOfId(6);
			Assert.True(goblinTooth.DoesTablePass(Monster(2, MonsterRarity.Basic)));
			Assert.False(goblinTooth.DoesTablePass(Monster(1, MonsterRarity.Basic)));
		}

		[Fact]
		public void BossTablePassesOnlyForBosses()
		{
			Rules.LoadDefs();
			LootTable bossItems = Game.lootTableData.GetTableOfId(4);
			Assert.True(bossItems.DoesTablePass(Monster(9, MonsterRarity.Boss)));
			Assert.False(bossItems.DoesTablePass(Monster(9, MonsterRarity.Elite)));
		}

		[Fact]
		public void RolledItemIsAddedUnlessItIsNothing()
		{
			Rules.NewPlayer();
			Assert.Empty(Roll(Table(new Item { type = LootItemTypes.None, itemWeight = 10 }), Monster(1, MonsterRarity.Basic)));
			Item specific = new Item { useSpecificType = true, specificType = LootItemSpecificType.Item, specificId = 50, itemWeight = 10 };
			Assert.Equal(50, Assert.Single(Roll(Table(specific), Monster(1, MonsterRarity.Basic))).specificId);
		}

		[Fact]
		public void TableNeedingATierRollRollsNothingWithoutOne()
		{
			Rules.NewPlayer();
			LootTable table = Table(new Item { type = LootItemTypes.gearCommon, itemWeight = 10 });
			table.reqRandomTierRoll = true;
			Assert.Empty(Roll(table, Monster(1, MonsterRarity.Basic)));
			Assert.Single(Roll(table, Monster(1, MonsterRarity.Basic), true));
		}

		[Fact]
		public void TableWhoseRulesFailRollsNothing()
		{
			Rules.NewPlayer();
			Assert.Empty(Roll(Game.lootTableData.GetTableOfId(4), Monster(1, MonsterRarity.Basic)));
		}

		[Fact]
		public void SuperDropletsNeverDropForAPlayerWithoutASuperAbility()
		{
			Rules.NewPlayer();
			Assert.Null(Game.player.superAbility);
			LootTable table = Table(new Item { type = LootItemTypes.smDropletSuper, itemWeight = 10 });
			Assert.Empty(Roll(table, Monster(1, MonsterRarity.Basic)));
			Assert.Equal(10, Assert.Single(table.items).itemWeight);
		}

		[Fact]
		public void BetterRareLootMakesRareDropsMoreLikely()
		{
			Rules.NewPlayer();
			LootTable table = Table(new Item { type = LootItemTypes.gearCommon, itemWeight = 100 }, new Item { type = LootItemTypes.gearRare, itemWeight = 1 });
			int rares = 0;
			for (int i = 0; i < 200; i++)
			{
				rares += Roll(table, Monster(1, MonsterRarity.Basic))[0].type == LootItemTypes.gearRare ? 1 : 0;
			}
			Assert.True(rares < 20, rares + " rares");
			Game.player.GetAttributes().AddRawBonus(new RawAttributeBonus(Attrib.BetterQualityRareLoot, 1000f));
			rares = 0;
			for (int i = 0; i < 200; i++)
			{
				rares += Roll(table, Monster(1, MonsterRarity.Basic))[0].type == LootItemTypes.gearRare ? 1 : 0;
			}
			Assert.True(rares > 180, rares + " rares");
		}
	}
}
