using System;
using CALNEVEL;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The battle's rules: how attributes add up, how the player's weapon damage is made, how a monster takes damage and
	// deals it, and what status effects do, through Attributes, Player, Monster and StatusEffect.
	[Collection("Game")]
	public class BattleRuleTests : IDisposable
	{
		public void Dispose()
		{
			Rules.Finish();
		}

		// A monster of MonsterDefs' first kind, without defenses unless the caller gives it some.
		static Monster Spawn(int level, Action<MonsterDef> tune = null)
		{
			MonsterDef def = UnityEngine.Object.Instantiate(Game.Def.MonsterDefs.GetDefOfId(1));
			def.defenseBase = def.defenseGrowth = def.magicDefenseBase = def.magicDefenseGrowth = 0;
			def.damageModifiers = new MonsterDamageModifier[0];
			if (tune != null)
			{
				tune(def);
			}
			return ActorFactory.CreateMonster(def, level, 0, Vector3.zero, null, false);
		}

		// The damage a blow does, as the battle's stats count it (the blow kills, or the monster is immortal).
		static float DamageDone(Monster monster, DamageData damage)
		{
			float before = Game.currentStats.damageDealt;
			monster.TakeDamage(damage);
			return Game.currentStats.damageDealt - before;
		}

		static DamageData Blow(float amount, DamageType type = DamageType.Physical, object source = null)
		{
			return new DamageData { amount = amount, damageType = type, source = source };
		}

		[Fact]
		public void RawBonusesAddUpThenTheirPercentsRaiseTheSum()
		{
			Rules.LoadDefs();
			Attributes attributes = new Attributes();
			attributes.SetBaseValue(Attrib.Strength, 10);
			attributes.AddRawBonus(new RawAttributeBonus(Attrib.Strength, 5));
			attributes.AddRawBonus(new RawAttributeBonus(Attrib.Strength, 0, 50));
			Assert.Equal(22.5f, attributes.GetAttributeValue(Attrib.Strength));
		}

		[Fact]
		public void FinalBonusesComeAfterTheRawOnes()
		{
			Rules.LoadDefs();
			Attributes attributes = new Attributes();
			attributes.SetBaseValue(Attrib.Strength, 10);
			attributes.AddRawBonus(new RawAttributeBonus(Attrib.Strength, 0, 100));
			attributes.AddFinalBonus(new FinalAttributeBonus(Attrib.Strength, 4, 50));
			Assert.Equal((20f + 4f) * 1.5f, attributes.GetAttributeValue(Attrib.Strength));
		}

		[Fact]
		public void FinalPercentLossIsHeldAtItsMinimum()
		{
			Rules.LoadDefs();
			Attributes attributes = new Attributes();
			attributes.SetBaseValue(Attrib.Defense, 10);
			attributes.AddFinalBonus(new FinalAttributeBonus(Attrib.Defense, 0, -50, -2));
			Assert.Equal(8f, attributes.GetAttributeValue(Attrib.Defense));
		}

		[Fact]
		public void RemovedBonusNoLongerCounts()
		{
			Rules.LoadDefs();
			Attributes attributes = new Attributes();
			RawAttributeBonus bonus = new RawAttributeBonus(Attrib.Luck, 3);
			attributes.AddRawBonus(bonus);
			attributes.RemoveRawBonus(bonus);
			Assert.Equal(0f, attributes.GetAttributeValue(Attrib.Luck));
		}

		[Fact]
		public void AttributeThatDoesNotStackKeepsTheFirstValueGivenIt()
		{
			Rules.LoadDefs();
			// Strength stacks (GlobalGearValues.stackableAttributes); critical chance does not
			Attributes attributes = new Attributes();
			attributes.AddToAttribute(Attrib.Strength, 5);
			attributes.AddToAttribute(Attrib.Strength, 7);
			attributes.AddToAttribute(Attrib.CriticalChance, 5);
			attributes.AddToAttribute(Attrib.CriticalChance, 7);
			Assert.Equal(12f, attributes.GetAttributeValue(Attrib.Strength));
			Assert.Equal(5f, attributes.GetAttributeValue(Attrib.CriticalChance));
		}

		[Fact]
		public void StrengthRaisesWeaponDamageUpToItsCaps()
		{
			Player player = Rules.NewFighter();
			GearInstance weapon = player.WeaponInst;
			float weaponDamage = weapon.attributes.GetAttributeValue(Attrib.Damage);
			float strength = player.GetAttributeValue(Attrib.Strength);
			Assert.Equal(weaponDamage, Player.GetDamage(player.GetAttributes(), weapon, player), 3);
			// each point adds half a damage point and 1%
			Game.def.strengthConstantModifier = 0.5f;
			Game.def.strengthFactor = 1f;
			Game.def.strengthConstantModifierCapMaxPoints = Game.def.strengthMaxAttributeAmount = 100f;
			Assert.Equal((weaponDamage + strength * 0.5f) * (1f + strength / 100f), Player.GetDamage(player.GetAttributes(), weapon, player), 3);
			Game.def.strengthConstantModifierCapMaxPoints = Game.def.strengthMaxAttributeAmount = 2f;
			Assert.Equal((weaponDamage + 1f) * 1.02f, Player.GetDamage(player.GetAttributes(), weapon, player), 3);
		}

		[Fact]
		public void MasteryOfTheWeaponKindRaisesItsDamage()
		{
			Player player = Rules.NewFighter();
			Assert.Equal(GearSubtype.Sword, player.WeaponInst.GearDef.subtype);
			float plain = Player.GetDamage(player.GetAttributes(), player.WeaponInst, player);
			player.GetAttributes().AddRawBonus(new RawAttributeBonus(Attrib.AxeMeleeDamageIncrease, 50));
			Assert.Equal(plain, Player.GetDamage(player.GetAttributes(), player.WeaponInst, player), 3);
			player.GetAttributes().AddRawBonus(new RawAttributeBonus(Attrib.SwordMeleeDamageIncrease, 50));
			Assert.Equal(plain * 1.5f, Player.GetDamage(player.GetAttributes(), player.WeaponInst, player), 3);
		}

		[Fact]
		public void WeakenedPlayerDealsLessDamage()
		{
			Player player = Rules.NewFighter();
			float plain = Player.GetDamage(player.GetAttributes(), player.WeaponInst, player);
			player.GetAttributes().AddRawBonus(new RawAttributeBonus(Attrib.WeakenedDamagePercent, 40));
			Assert.Equal(plain * 0.6f, Player.GetDamage(player.GetAttributes(), player.WeaponInst, player), 3);
		}

		[Fact]
		public void BonusAgainstAMonsterKindRaisesDamageAgainstThatKindOnly()
		{
			Player player = Rules.NewFighter();
			Monster goblin = Spawn(1, def => def.type = MonsterType.Goblin);
			Monster undead = Spawn(1, def => def.type = MonsterType.Undead);
			float plain = player.GetFinalWeaponDamage(goblin);
			player.GetAttributes().AddRawBonus(new RawAttributeBonus(Attrib.GoblinMeleeDamageIncrease, 30));
			Assert.Equal(plain * 1.3f, player.GetFinalWeaponDamage(goblin), 3);
			Assert.Equal(plain, player.GetFinalWeaponDamage(undead), 3);
		}

		[Fact]
		public void DefenceModRaisesTheMonsterDefense()
		{
			Rules.NewFighter();
			float againstDefense10 = DamageDone(Spawn(1, def => def.defenseBase = 10), Blow(500));
			Monster modded = Spawn(1, def => def.defenseBase = 5);
			modded.GetAttributes().AddRawBonus(new RawAttributeBonus(Attrib.DefenceMod, 100));
			Assert.Equal(againstDefense10, DamageDone(modded, Blow(500)), 3);
			Assert.True(againstDefense10 < 500);
		}

		[Fact]
		public void MagicDefenseGuardsAgainstAllButPhysicalDamage()
		{
			Rules.NewFighter();
			Assert.Equal(500f, DamageDone(Spawn(1, def => def.magicDefenseBase = 50), Blow(500)), 3);
			Assert.True(DamageDone(Spawn(1, def => def.magicDefenseBase = 50), Blow(500, DamageType.Fire)) < 500);
		}

		[Fact]
		public void MonsterAboveThePlayerLevelTakesLessDamageFromThePlayer()
		{
			Player player = Rules.NewFighter();
			// 6 levels above: the player's damage is cut by 25%
			Assert.Equal(375f, DamageDone(Spawn(7), Blow(500, DamageType.Physical, player)), 3);
			Assert.Equal(500f, DamageDone(Spawn(7), Blow(500)), 3);
		}

		[Fact]
		public void MonsterWeakToADamageTypeTakesMoreOfIt()
		{
			Rules.NewFighter();
			MonsterDamageModifier weakness = new MonsterDamageModifier { damageType = DamageType.Fire, amount = 0.5f };
			Assert.Equal(750f, DamageDone(Spawn(1, def => def.damageModifiers = new[] { weakness }), Blow(500, DamageType.Fire)), 3);
		}

		[Fact]
		public void MonsterImmuneToADamageTypeTakesNoneOfIt()
		{
			Rules.NewFighter();
			MonsterDamageModifier immunity = new MonsterDamageModifier { damageType = DamageType.Ice, amount = -1f };
			Monster monster = Spawn(1, def => def.damageModifiers = new[] { immunity });
			Assert.False(monster.TakeDamage(Blow(500, DamageType.Ice)));
			Assert.Equal(monster.MaxHP, monster.CurHP);
		}

		[Fact]
		public void ToolDamageGrowsWithToolDamageIncrease()
		{
			Player player = Rules.NewFighter();
			player.GetAttributes().AddRawBonus(new RawAttributeBonus(Attrib.ToolDamageIncrease, 20));
			DamageData tool = Blow(500);
			tool.toolInst = new ToolInst();
			Assert.Equal(600f, DamageDone(Spawn(1), tool), 3);
		}

		[Fact]
		public void InstantKillEmptiesTheMonsterHp()
		{
			Rules.NewFighter();
			Monster monster = Spawn(3);
			monster.TakeDamage(new DamageData { amount = 1, instantKill = true });
			Assert.Equal(0f, monster.CurHP);
			Assert.False(monster.IsAlive());
		}

		[Fact]
		public void ImmortalMonsterKeepsItsHp()
		{
			Rules.NewFighter();
			Monster monster = Spawn(1, def => def.immortal = true);
			Assert.True(monster.TakeDamage(Blow(500)));
			Assert.Equal(monster.MaxHP, monster.CurHP);
		}

		[Fact]
		public void DeadMonsterTakesNoMoreDamage()
		{
			Rules.NewFighter();
			Monster monster = Spawn(1);
			monster.TakeDamage(Blow(500));
			Assert.False(monster.TakeDamage(Blow(500)));
			Assert.Equal(500f, Game.currentStats.damageDealt);
		}

		[Fact]
		public void MonsterThePlayerKillsCountsForItsMastery()
		{
			Player player = Rules.NewFighter();
			Monster monster = Spawn(1);
			monster.TakeDamage(Blow(500, DamageType.Physical, player));
			Spawn(1).TakeDamage(Blow(500));
			Assert.Equal(1, PlayerManager.monsterMastery.GetKillCount(monster.monsterDef.id));
		}

		[Fact]
		public void MonsterAboveThePlayerLevelHitsHarder()
		{
			Player player = Rules.NewFighter();
			// 3 levels above the player: +10%
			Monster monster = Spawn(4);
			float damage = monster.monsterDef.damage + 3 * monster.monsterDef.damageGrowth;
			Assert.Equal(damage * 1.1f, monster.GetDamageOutput(player), 3);
		}

		[Fact]
		public void InvinciblePlayerTakesNoDamage()
		{
			Player player = Rules.NewFighter();
			player.Invincible = true;
			Assert.False(player.TakeDamage(Blow(50, DamageType.Physical, Spawn(1))));
			Assert.Equal(player.GetMaxHP(), player.GetCurrentHP());
		}

		[Fact]
		public void StatusEffectLastsLongerAtHigherLevels()
		{
			Player player = Rules.NewFighter();
			// poison: 5 s, + 0.1 s a level
			Assert.Equal(5.4f, new StatusEffect(StatusEffectType.Poison, player, 5).totalDuration, 3);
		}

		[Fact]
		public void PoisonHurtsOncePerIntervalWhileItLasts()
		{
			Player player = Rules.NewFighter();
			Monster monster = Spawn(1, def => def.immortal = true);
			StatusEffect poison = new StatusEffect(StatusEffectType.Poison, player, 1);
			Assert.True(monster.AddStatusEffect(poison));
			for (int i = 0; i < 12; i++)
			{
				poison.Tick(0.5f);
			}
			// 2 a tick, one tick a second from the start, for 5 s
			Assert.Equal(10f, Game.currentStats.damageDealt, 3);
			Assert.False(poison.IsActive());
		}

		[Fact]
		public void BleedHurtsAShareOfTheTargetMaxHp()
		{
			Player player = Rules.NewFighter();
			Monster monster = Spawn(1, def => def.immortal = true);
			StatusEffect bleed = new StatusEffect(StatusEffectType.Bleed, player, 1);
			monster.AddStatusEffect(bleed);
			bleed.Tick(0.1f);
			// 2% of max hp a tick
			Assert.Equal(monster.MaxHP * 0.02f, Game.currentStats.damageDealt, 3);
		}

		[Fact]
		public void StatusEffectChangesTheTargetAttributesUntilItEnds()
		{
			Player player = Rules.NewFighter();
			Monster monster = Spawn(1);
			StatusEffect slow = new StatusEffect(StatusEffectType.Slow, player, 1);
			monster.AddStatusEffect(slow);
			Assert.Equal(-30f, monster.GetAttributeValue(Attrib.MoveSpeedModifier));
			slow.Cleanup();
			Assert.Equal(0f, monster.GetAttributeValue(Attrib.MoveSpeedModifier));
		}

		[Fact]
		public void RenewedStatusEffectTakesTheHigherLevel()
		{
			Player player = Rules.NewFighter();
			StatusEffect poison = new StatusEffect(StatusEffectType.Poison, player, 3);
			poison.currentDuration = 1;
			poison.ResetDurationChooseHighestLevel(new StatusEffect(StatusEffectType.Poison, player, 2));
			Assert.Equal(3, poison.level);
			Assert.Equal(poison.totalDuration, poison.currentDuration);
			poison.ResetDurationChooseHighestLevel(new StatusEffect(StatusEffectType.Poison, player, 6));
			Assert.Equal(6, poison.level);
			Assert.Equal(5.5f, poison.totalDuration, 3);
		}

		[Fact]
		public void BossCannotBeStunned()
		{
			Player player = Rules.NewFighter();
			Monster monster = Spawn(1);
			monster.monsterDef.rarity = MonsterRarity.Boss;
			Assert.False(monster.AddStatusEffect(new StatusEffect(StatusEffectType.Stun, player, 1)));
			monster.monsterDef.rarity = MonsterRarity.Basic;
			Assert.True(monster.AddStatusEffect(new StatusEffect(StatusEffectType.Stun, player, 1)));
		}

		// GameDef's MonsterLevelLootDropThreshold: a monster of the player's own level drops gear once the drop ticker is
		// full and the tier's roll passes, which empties the ticker
		[Fact]
		public void MonsterOfThePlayersLevelDropsGear()
		{
			Player player = Rules.NewFighter();
			Monster monster = Spawn(player.GetLevel());
			player.currentArea = ScriptableObject.CreateInstance<MapAreaDef>();
			player.gearDropTicker = 100f;
			for (int i = 0; i < 100 && player.gearDropTicker > 0f; i++)
			{
				Game.TryLootDrop(player, monster, Blow(1f), 0);
			}
			Assert.Equal(0f, player.gearDropTicker);
		}
	}
}
