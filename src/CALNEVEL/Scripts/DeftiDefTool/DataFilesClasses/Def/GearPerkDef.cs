/*
 * Serializable perk definitions, the data file that holds them, and the runtime logic that fires
 * perk effects in battle. The data file sorts perks by id for the def editor and can add generic
 * gear subtypes to randomly selectable perks. Each GearPerkDef keeps its own cooldown:
 * DecrementTimer sets canFireTimedExecution once secondsLeftToTrigger reaches zero, the handlers
 * return false while that flag is clear, and any handler that fires resets the countdown to
 * secondsTrigger. Effects are chosen by the perk's attribute types or by its id, and they act on
 * the global player, on-screen monsters and spawn helpers.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	[Serializable]
	public class GearPerkDefDataFile : BaseDataFile
	{
		public GearPerkDef[] gearPerkDefs;
		public GearPerkDefDataFile()
		{
		}

		public override void ProcessDataForDefEditor()
		{
			// Sorts in place into ascending id order, using the id difference as the comparison.
			Array.Sort(gearPerkDefs, (a, b) => { return a.id - b.id; });
		}

		/// <summary>
		/// For each perk with canBeRandomlySelected, adds GenericWeapon, GenericArmour or
		/// GenericHelmet when any listed subtype belongs to the matching group. The Contains checks
		/// keep each generic subtype from being added twice, and perks that are not randomly
		/// selectable are left unchanged.
		/// </summary>
		[Show]
		public void AddInGenericCases()
		{
			TT_ListExtension.RunFuncOnAll<GearPerkDef>(gearPerkDefs, (perk) =>
			{
				if (perk.canBeRandomlySelected)
				{
					TT_ListExtension.RunFuncOnAll(perk.applicableGearSubtypes, (subtype) =>
					{
						// Groups are checked in weapon, armor, helmet order; a subtype whose group
						// already has its generic entry falls through to the later checks.
						if (GearSubtypeExtensions.WEAPON_SUBTYPES.Contains(subtype) && !perk.applicableGearSubtypes.Contains(GearSubtype.GenericWeapon))
							perk.applicableGearSubtypes.Add(GearSubtype.GenericWeapon);
						else if (GearSubtypeExtensions.ARMOR_SUBTYPES.Contains(subtype) && !perk.applicableGearSubtypes.Contains(GearSubtype.GenericArmour))
							perk.applicableGearSubtypes.Add(GearSubtype.GenericArmour);
						else if (GearSubtypeExtensions.HELMET_SUBTYPES.Contains(subtype) && !perk.applicableGearSubtypes.Contains(GearSubtype.GenericHelmet))
							perk.applicableGearSubtypes.Add(GearSubtype.GenericHelmet);
					});
				}
			});
		}
	}

	[Serializable]
	public class GearPerkAttributeDef
	{
		public Attrib attribute;
		public float baseValue;
		public float growthValue;
		public float levelModifier = 1.0f;
		public bool applyToGearAsMultiplier;
	}

	[Serializable]
	public class GearPerkDef
	{
		public const Int32 NONE_DEF_ID = -1;
		public const Int32 RANDOM_SAME_RARITY_OR_LOWER = -2;
		public const Int32 RANDOM_RARITY_MAGICAL = -3;
		public const Int32 RANDOM_RARITY_RARE = -4;
		public const Int32 RANDOM_RARITY_MYTHICAL = -5;
		public const Int32 RANDOM_RARITY_LEGENDARY = -6;
		public const Int32 PERK_ID_HARVESTER = 247;
		public const Int32 ID_GHOST_SWORD = 121;
		public const Int32 ID_GHOUL = 248;

		/// <summary>
		/// Negative ids are markers rather than real perk ids; this list holds the random-reroll
		/// markers and leaves out NONE_DEF_ID.
		/// </summary>
		[Hide] public static readonly List<Int32> REROLL_PERK_DEF_IDS = new List<Int32>() {
			RANDOM_SAME_RARITY_OR_LOWER,
			RANDOM_RARITY_MAGICAL,
			RANDOM_RARITY_RARE,
			RANDOM_RARITY_MYTHICAL,
			RANDOM_RARITY_LEGENDARY
		};

		public int id;
		public Rarity rarity;

		public GearPerkAttributeDef[] attributes;

		public GearPerkUnlockTypes unlockType;
		public List<GearSubtype> applicableGearSubtypes;
		public bool canBeRandomlySelected = true;

		/// <summary>
		/// Cooldown length in seconds, copied into secondsLeftToTrigger whenever a handler fires.
		/// </summary>
		public int secondsTrigger;
		/// <summary>
		/// Runtime countdown that is not serialized; DecrementTimer lowers it and the handlers
		/// reset it.
		/// </summary>
		[NonSerialized] public float secondsLeftToTrigger;
		/// <summary>
		/// Set only by a DecrementTimer call that finds the countdown at or below zero. It stays
		/// set until the next DecrementTimer call, even after a handler has fired.
		/// </summary>
		[NonSerialized] public bool canFireTimedExecution;

		public bool hasEffectTrigger;
		[ConditionalDefField(variableToCheck = "hasEffectTrigger", watchValue = "True", underCondition = ConditionComparison.Equalto)]
		public BattleTriggerDef EffectTrigger;
		public string Name
		{
			get { return LocalizationManager.GetText("gear_perk_name_" + id); }
		}

		public string Icon
		{
			get { return "perk_lock_" + unlockType.ToString().ToLower(); }
		}

		/// <summary>
		/// Fills placeholders in the localized text: {LEVEL} with the level, both {VALUE} and
		/// {VALUE1} with the first attribute, {VALUE2} and {VALUE3} with the second and third, and
		/// {CRITICAL_HP} with a fixed 20%. A placeholder whose attribute index is out of range
		/// stays in the text as it is.
		/// </summary>
		public string GetDescription(int level)
		{
			string desc = LocalizationManager.GetText("gear_perk_desc_" + id);
			desc = desc.Replace("{LEVEL}", level.ToString());
			if (desc.Contains("{VALUE}") && attributes.Length > 0)
				desc = desc.Replace("{VALUE}", GetValueColor(0, level));
			if (desc.Contains("{VALUE1}") && attributes.Length > 0)
				desc = desc.Replace("{VALUE1}", GetValueColor(0, level));
			if (desc.Contains("{VALUE2}") && attributes.Length > 1)
				desc = desc.Replace("{VALUE2}", GetValueColor(1, level));
			if (desc.Contains("{VALUE3}") && attributes.Length > 2)
				desc = desc.Replace("{VALUE3}", GetValueColor(2, level));
			if (desc.Contains("{CRITICAL_HP}"))
				desc = desc.Replace("{CRITICAL_HP}", 20.ToString() + "%");
			return desc;
		}

		public string GetValueColor(int index, int level)
		{
			var attrib = attributes[index];
			// Scales linearly from level 1. For example, base 5, growth 2.5 and level 3 give 5 +
			// 2.5 * 2 = 10; Mathf.RoundToInt then drops any fraction and rounds halves to the even
			// integer.
			float value = attrib.baseValue + (attrib.growthValue * (level - 1));
			value = Mathf.RoundToInt(value);

			// Wraps the number in bracketed color tags, such as [hex]10[-], where the hex comes
			// from the attribute's color.
			string colorStart = "[" + Attribute.GetHexColorForAttrib(attrib.attribute) + "]";
			string result = colorStart + value.ToString() + "[-]";

			return result;
		}

		/// <summary>
		/// Call once per tick with the elapsed time. Clearing the flag first means it is true only
		/// on calls where the countdown is already at or below zero, and the countdown keeps
		/// falling below zero until a handler resets it.
		/// </summary>
		public void DecrementTimer(float dt)
		{
			canFireTimedExecution = false;
			secondsLeftToTrigger -= dt;
			if (secondsLeftToTrigger <= 0f)
				canFireTimedExecution = true;
		}

		/// <summary>
		/// Rolls against the player's current value of the given attribute through
		/// Utils.Random.PassesRandomRoll.
		/// </summary>
		private bool PlayerPassesExecutionChance(Attrib attrib)
		{
			var result = false;
			result = Utils.Random.PassesRandomRoll(Game.player.GetAttributeValue(attrib));
			return result;
		}

		private bool GearPassesExecutionChance(GearInstance gearInst, Attrib attrib)
		{
			var result = false;
			result = Utils.Random.PassesRandomRoll(Game.player.GetAttributeValue(attrib));
			return result;
		}

		/// <summary>
		/// Fires effects that depend only on the countdown. The attribute loop and the id switch
		/// can both fire in one call, and hasExecuted records whether any did. The countdown is
		/// reset only when something fired, so an effect whose conditions fail retries on the next
		/// call.
		/// </summary>
		public bool HandleTimedExecution(GearInstance gearInst)
		{
			if (canFireTimedExecution == false)
				return false;

			var hasExecuted = false;
			for (int i = 0; i < attributes.Length; i++)
			{
				var attribute = attributes[i];
				var attrib = attribute.attribute;

				switch (attrib)
				{
					case Attrib.APHunter:
						if (ActorFactory.currentOnScreenMonsters.Count > 0)
						{
							// Picks a random entry from the closest-monster collection and marks
							// its key monster with MageMark at the gear level.
							var monstersClosestToPlayer = ActorFactory.GetOnScreenMonstersClosestToPlayer(Game.player.transform.position);
							if (monstersClosestToPlayer != null && monstersClosestToPlayer.Count > 0)
							{
								hasExecuted = true;
								var monster = monstersClosestToPlayer.RandElement().Key;

								monster.AddStatusEffect(new StatusEffect(StatusEffectType.MageMark, this, gearInst.level));
							}
						}
						break;
				}
			}

			var isCriticalHealth = Game.player.isCriticalHealth;
			switch (id)
			{
				case 249:
					if (isCriticalHealth && ActorFactory.currentOnScreenMonsters.Count > 0)
					{
						hasExecuted = true;
						var tombstoneData = Game.Def.battleEffectDefs.tombstoneData;
						// The cast truncates. For example, base 2, growth 0.5 and level 4 give 2 +
						// 1.5 = 3.5, so 3 tombstones spawn.
						var numTombstonesToSpawn = (int)(tombstoneData.numTombstonesBase + (gearInst.level - 1) * tombstoneData.numTombstonesGrowth);
						Game.SpawnTombstone(Game.player, gearInst.level, numTombstonesToSpawn);
					}
					break;
				case 251:
					if (isCriticalHealth)
					{
						hasExecuted = true;
						Game.player.ResetBattleAbilitiesCooldowns();
						Game.player.AddStatusEffect(new StatusEffect(StatusEffectType.Overload, gearInst, gearInst.level));
					}
					break;
				case 255: //Spiked Shield
					// Needs at least five monsters on screen, and the && skips the chance roll
					// when there are fewer.
					if (ActorFactory.currentOnScreenMonsters.Count >= 5 && PlayerPassesExecutionChance(Attrib.SpikedShieldChance))
					{
						hasExecuted = true;
						var spikedShieldData = Game.Def.battleEffectDefs.spikedShieldData;
						Game.SpawnSpikeShield(Game.player, gearInst.level);
					}
					break;
			}
			if (hasExecuted)
				secondsLeftToTrigger = secondsTrigger;
			return hasExecuted;
		}

		/// <summary>
		/// Runs on attack, with the same gating and reset as HandleTimedExecution. Each attribute
		/// entry rolls its own chance, so several effects can fire in one call.
		/// </summary>
		public bool HandleTimedAttackExecution(GearInstance gearInst)
		{
			if (canFireTimedExecution == false)
				return false;

			var hasExecuted = false;
			for (int i = 0; i < attributes.Length; i++)
			{
				var attribute = attributes[i];
				var attrib = attribute.attribute;

				switch (attrib)
				{
					case Attrib.RisingSerpentsOnAttack:
						if (PlayerPassesExecutionChance(Attrib.RisingSerpentsOnAttack) && ActorFactory.currentOnScreenMonsters.Count > 0)
						{
							hasExecuted = true;
							Game.SpawnBattleEffect(BattleEffectType.RisingSerpents, Game.player, gearInst.level, Vector3.one);
						}
						break;
					case Attrib.BomboldAssaultOnAttack:
						if (PlayerPassesExecutionChance(Attrib.BomboldAssaultOnAttack))
						{
							hasExecuted = true;
							Game.player.PlayFullPaletteAnim(Game.Def.animPaletteDefs.blueAnim);
							Audio.PlaySound(SoundFXType.BattleSuperActivated);
							Game.player.AddStatusEffect(new StatusEffect(StatusEffectType.BomboldAssault, this, gearInst.level));
						}
						break;
					case Attrib.ZephyrOnAttack:
						if (PlayerPassesExecutionChance(Attrib.ZephyrOnAttack) && ActorFactory.currentOnScreenMonsters.Count > 0)
						{
							hasExecuted = true;
							Game.player.PlayFullPaletteAnim(Game.Def.animPaletteDefs.redYellowAnim);
							Audio.PlaySound(SoundFXType.BossElfBird);
							Game.SpawnZephyr(gearInst.level);
						}
						break;
				}
			}
			switch (id)
			{
				case 123: //Final Bough
					// Needs only five or more monsters on screen; no chance roll is made.
					if (ActorFactory.currentOnScreenMonsters.Count >= 5)
					{
						hasExecuted = true;
						Game.SpawnFinalBough(gearInst.level);
					}
					break;
				case 256: //Wild Thorns
					if (PlayerPassesExecutionChance(Attrib.WildThornsChance))
					{
						hasExecuted = true;
						ProjectileManager.CreateProjectile(ProjectileType.WildThorns, gearInst.level, Game.player.CenterPos, Game.player, Vector2.up);
					}
					break;
			}
			if (hasExecuted)
				secondsLeftToTrigger = secondsTrigger;
			return hasExecuted;
		}

		/// <summary>
		/// Runs on ability cast. Perk 254 fires on every call where the flag is set, with no roll,
		/// so it always resets the countdown.
		/// </summary>
		public bool HandleTimedAbilityCastExecution(GearInstance gearInst)
		{
			if (canFireTimedExecution == false)
				return false;

			var hasExecuted = false;
			for (int i = 0; i < attributes.Length; i++)
			{
				var attribute = attributes[i];
				var attrib = attribute.attribute;

				switch (attrib)
				{
					case Attrib.SandstormOnAbility:
						if (PlayerPassesExecutionChance(Attrib.SandstormOnAbility))
						{
							hasExecuted = true;
							Game.SpawnBattleEffect(BattleEffectType.Sandstorm, Game.player, gearInst.level, Vector3.one);
						}
						break;
				}
			}

			switch (id)
			{
				case 254: //Wind Walker
					hasExecuted = true;
					Game.player.PlayFullPaletteAnim(Game.Def.animPaletteDefs.iceAnim);
					Game.player.AddStatusEffect(new StatusEffect(StatusEffectType.WindWalker, gearInst, gearInst.level));
					break;
			}
			if (hasExecuted)
				secondsLeftToTrigger = secondsTrigger;
			return hasExecuted;
		}

		public bool HandleOnMonsterAttack(GearInstance gearInst, Monster monster)
		{
			if (canFireTimedExecution == false)
				return false;

			var hasExecuted = false;
			for (int i = 0; i < attributes.Length; i++)
			{
				var attribute = attributes[i];
			}
			return hasExecuted;
		}

		/// <summary>
		/// The out flag is set before the gate check, so callers read false whenever the perk is on
		/// cooldown. It becomes true only for perk 252, which always dodges, grants AlwaysDodge and
		/// makes the player use their weapon.
		/// </summary>
		public bool HandleOnMonsterWillDoMeleeDamage(GearInstance gearInst, Monster monster, out bool dodgedAttack)
		{
			var hasExecuted = false;
			dodgedAttack = false;
			if (canFireTimedExecution == false)
				return false;

			switch (id)
			{
				case 250:
						if (PlayerPassesExecutionChance(Attrib.EpidemicChance))
						{
							hasExecuted = true;
							// Picks one of the three effects at random and applies it to the
							// attacking monster.
							var effects = new StatusEffectType[] { StatusEffectType.Acid, StatusEffectType.Poison, StatusEffectType.Bleed };
							var effect = effects.RandElement();
							monster.AddStatusEffect(new StatusEffect(effect, Game.player, gearInst.level));
						}
					break;
				case 252:
					dodgedAttack = true;
					hasExecuted = true;
					Game.player.AddStatusEffect(new StatusEffect(StatusEffectType.AlwaysDodge, gearInst, gearInst.level));
					Game.player.UseWeapon();
					break;
				case 221:
					if (PlayerPassesExecutionChance(Attrib.OnTakeDamageFireArmorChance))
					{
						hasExecuted = true;
						var fireArmorData = Game.def.battleEffectDefs.fireArmorData;
						Game.player.AddOrbitingArmor(OrbitingArmorType.FireArmor, gearInst.level, GenEffectType.FireArmor, fireArmorData.hitCount, fireArmorData.fireCount);
					}
					break;
			}
			if (hasExecuted)
				secondsLeftToTrigger = secondsTrigger;
			return hasExecuted;
		}

		/// <summary>
		/// Perk 88 always fires and resets the countdown, but it reports a crit only against Undead
		/// monsters, so a hit on any other type still spends the cooldown.
		/// </summary>
		public bool HandleFirstTimeMonsterHit(GearInstance gearInst, Monster monster, out bool causedCrit)
		{
			var hasExecuted = false;
			causedCrit = false;
			if (canFireTimedExecution == false)
				return false;

			switch (id)
			{
				case 88:
					if (monster.monsterDef.type == MonsterType.Undead)
						causedCrit = true;
					hasExecuted = true;
					break;
			}
			if (hasExecuted)
				secondsLeftToTrigger = secondsTrigger;
			return hasExecuted;
		}

		public bool HandleOnMonsterDealtDamage(GearInstance gearInst, Monster monster)
		{
			var hasExecuted = false;
			if (canFireTimedExecution == false)
				return false;

			switch (id)
			{
				case 257: //Miracle Healer
					// Once the roll passes, the perk counts as fired even when nothing is on
					// cooldown, so the countdown resets without any cooldown reset or sound.
					if (PlayerPassesExecutionChance(Attrib.MiracleChance))
					{
						var validAbilities = new List<int>();
						if (Game.player.HasAbilityOnCooldown())
							validAbilities.Add(0); //ability
						if (Game.player.HasToolOnCooldown())
							validAbilities.Add(1); //tool
						if (Game.player.HasItemOnCooldown())
							validAbilities.Add(2); //item

						// Chooses only among categories currently on cooldown. For example, with
						// the ability and the item on cooldown the list is [0, 2], and -1 marks
						// the case where the list is empty.
						var randomAbilityToReset = validAbilities.Count > 0 ? validAbilities.RandElement() : -1;
						if (randomAbilityToReset >= 0)
						{
							switch (randomAbilityToReset)
							{
								case 0:
									Game.player.ResetRandomBattleAbilityCooldowns();
									break;
								case 1:
									Game.player.ResetToolCooldown();
									break;
								case 2:
									Game.player.ResetRandomItemCooldowns();
									break;
							}
							Audio.PlaySound(SoundFXType.AbilityAdventurerEnchant);
						}
						hasExecuted = true;
					}
					break;
			}
			if (hasExecuted)
				secondsLeftToTrigger = secondsTrigger;
			return hasExecuted;
		}
	}
}
