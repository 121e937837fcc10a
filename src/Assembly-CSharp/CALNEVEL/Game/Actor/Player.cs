/*
 * Works out the player's melee weapon damage against a monster, applies it, and manages the battle
 * ability slots, item and tool cooldowns and HP/AP clamping. DamageMonster is the main path.
 * GetFinalWeaponDamage combines the static GetDamage (weapon damage, AP, strength, mastery) with
 * the percentage sum from GetInGameDamageModifiers. DamageMonster then rolls instant kill,
 * critical and miss, calls TakeDamage, and fires on-hit, on-kill and on-survive effects. Most
 * modifiers are attribute values used as percentages or roll chances. The ability methods share
 * the _abilities and _battleItems arrays, and ClampCurrentHp keeps _hpRatio current, which
 * GetDamage and GetInGameDamageModifiers read back.
 */
using System;
using System.Collections.Generic;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL
{
	public partial class Player : Actor
	{
		/// <summary>
		/// Returns the mastery percentage for the weapon's subtype; at most one branch adds
		/// anything, and subtypes outside the six listed give 0. Values come from the passed
		/// Attributes, not from the player, and GetDamage adds the result to its percentage sum.
		/// </summary>
		private static float GetWeaponMasteryMultiplier(Attributes attributes, GearDef weaponDef)
		{
			float num = 0f;
			GearSubtype subtype = weaponDef.subtype;
			if (subtype != GearSubtype.Sword)
			{
				if (subtype == GearSubtype.Axe)
				{
					float attributeValue = attributes.GetAttributeValue(Attrib.AxeMeleeDamageIncrease);
					num += attributeValue;
				}
				else if (subtype == GearSubtype.Spear)
				{
					float attributeValue2 = attributes.GetAttributeValue(Attrib.SpearMeleeDamageIncrease);
					num += attributeValue2;
				}
				else if (subtype == GearSubtype.Dagger)
				{
					float attributeValue3 = attributes.GetAttributeValue(Attrib.DaggerMeleeDamageIncrease);
					num += attributeValue3;
				}
				else if (subtype == GearSubtype.Staff)
				{
					float attributeValue4 = attributes.GetAttributeValue(Attrib.StaffMeleeDamageIncrease);
					num += attributeValue4;
				}
				else if (subtype == GearSubtype.Rod)
				{
					float attributeValue5 = attributes.GetAttributeValue(Attrib.RodMeleeDamageIncrease);
					num += attributeValue5;
				}
			}
			else
			{
				float attributeValue6 = attributes.GetAttributeValue(Attrib.SwordMeleeDamageIncrease);
				num += attributeValue6;
			}
			return num;
		}

		public void UseAttack()
		{
			// Only the first Slash effect counts: its level sets the projectile level, and the
			// projectile is fired along (0, 1). MadeNoise runs whether or not a slash was fired.
			List<StatusEffect> statusEffectsOfType = GetStatusEffectsOfType(StatusEffectType.Slash);
			if (statusEffectsOfType.Count >= 1)
			{
				StatusEffect statusEffect = statusEffectsOfType[0];
				ProjectileManager.CreateProjectile(ProjectileType.Slash, statusEffect.level, transform.position, this, new Vector2(0f, 1f));
				PlayWeaponPaletteAnim(Game.Def.animPaletteDefs.blueAnim);
			}
			MadeNoise();
		}

		/// <summary>
		/// Scales GetDamage by the summed percentage modifiers, e.g. base 20 with modifiers
		/// totalling 50 gives 20 * 1.5 = 30.
		/// </summary>
		public float GetFinalWeaponDamage(Monster m)
		{
			float num = GetDamage(attributes, WeaponInst, this);
			float inGameDamageModifiers = GetInGameDamageModifiers(m);
			num *= 1f + inGameDamageModifiers / 100f;
			return num;
		}

		/// <summary>
		/// Returns TakeDamage's result, or true early on a miss. Critical side effects run before
		/// the miss check, so they still happen when the swing then misses.
		/// </summary>
		public bool DamageMonster(Monster m)
		{
			float finalWeaponDamage = GetFinalWeaponDamage(m);
			bool flag = false;
			// The instant-kill roll applies only to Basic monsters, and the attribute is truncated
			// to an int chance before rolling.
			if (m.monsterDef.rarity == MonsterRarity.Basic)
			{
				float attributeValue = GetAttributeValue(Attrib.StandardEnemyInstantKillChance);
				flag = global::CALNEVEL.Utils.Random.PassesRandomRoll(((int)attributeValue));
				if (flag)
				{
					Game.AddDebugMessage("StandardEnemyInstantKillChance");
				}
			}
			bool isCriticalHit = false;
			// GetCriticalChance is evaluated first on every swing, because it is the left operand
			// of ||, so the dodge crit bonus it consumes is spent even when eviscerate alone
			// forces the crit. CriticalDamage is a direct multiplier, e.g. 30 * 1.5 = 45.
			if (global::CALNEVEL.Utils.Random.PassesRandomRoll(GetCriticalChance(m)) || eviscerateAbility != null)
			{
				float attributeValue2 = GetAttributeValue(Attrib.CriticalDamage);
				finalWeaponDamage *= attributeValue2;
				isCriticalHit = true;
				Game.AddDebugMessage("Critical");
			}
			// Gear perks can turn a first hit on a full-HP monster into a critical. The
			// CriticalDamage multiplier has already been skipped at this point, so such a crit
			// only triggers the crit side effects below and the isCriticalHit flag.
			if (!isCriticalHit && m.CurHP == m.MaxHP)
			{
				CharacterClassInst currentClassInst = PlayerManager.CurrentClassInst;
				for (int i = 0; i < Singleton<Game>.instance.currentGear.Count; i++)
				{
					GearInstance gearInstance = Singleton<Game>.instance.currentGear[i];
					if (gearInstance.IsEquipped(currentClassInst))
					{
						for (int j = 0; j < gearInstance.perkDefs.Count; j++)
						{
							GearPerkDef gearPerkDef = gearInstance.perkDefs[j];
							bool flag2;
							gearPerkDef.HandleFirstTimeMonsterHit(gearInstance, m, out flag2);
							if (flag2)
							{
								isCriticalHit = true;
							}
						}
					}
				}
			}
			bool flag3 = false;
			if (isCriticalHit)
			{
				float attributeValue3 = GetAttributeValue(Attrib.HPGainOnCritHit);
				if (attributeValue3 > 0f)
				{
					// Heals a percentage of max HP with a floor of 1, e.g. max 200 at 3% heals 6,
					// and max 20 at 3% heals 1 rather than 0.6.
					attributeValue3 = global::UnityEngine.Mathf.Max(1f, GetMaxHP() * (GetAttributeValue(Attrib.HPGainOnCritHit) / 100f));
					HealHP(attributeValue3);
				}
				Game.AddDebugMessage("HPGainOnCritHit");
				float attributeValue4 = GetAttributeValue(Attrib.APGainOnCritHit);
				if (attributeValue4 > 0f)
				{
					Game.AddDebugMessage("APGainOnCritHit");
					// Grants a flat 1 AP whenever the attribute is positive; its size does not
					// matter.
					ModifyAP(1f, true);
				}
				if (m.monsterDef.rarity == MonsterRarity.Basic)
				{
					// Crits on Basic monsters can roll a separate instant kill, which joins the
					// earlier roll in flag4.
					int num = (int)GetAttributeValue(Attrib.CritInstantKillChance);
					if (global::CALNEVEL.Utils.Random.PassesRandomRoll(num))
					{
						Game.AddDebugMessage("InstantKillFromCritical");
						flag3 = true;
					}
				}
				int num2 = 0;
				// The DeepWound roll happens first; the bleed applies only if the player also has
				// perk 157, whose out level sets the bleed level. Both checks read Game.player
				// rather than this.
				if (global::CALNEVEL.Utils.Random.PassesRandomRoll(global::CALNEVEL.Game.player.GetAttributeValue(Attrib.DeepWound)) && global::CALNEVEL.Game.player.HasPerkId(157, out num2))
				{
					m.AddStatusEffect(new StatusEffect(StatusEffectType.Bleed, global::CALNEVEL.Game.player, num2));
				}
				int num3 = 0;
				if (global::CALNEVEL.Utils.Random.PassesRandomRoll(global::CALNEVEL.Game.player.GetAttributeValue(Attrib.SilentStrikeChance)) && global::CALNEVEL.Game.player.HasPerkId(129, out num3))
				{
					AddStatusEffect(new StatusEffect(StatusEffectType.SilentStrike, global::CALNEVEL.Game.player, num3));
				}
				// Endless strikes fire only when the cooldown timer is at or below zero; the timer
				// is then set to the configured cooldown, so it cannot fire again until something
				// brings the timer back down.
				if (GetAttributeValue(Attrib.EndlessStrikes) > 0f && _endlessStrikesTimer <= 0f)
				{
					int levelForAttribEffect = GetLevelForAttribEffect(Attrib.EndlessStrikes);
					Game.SpawnEndlessStrikes(this, m, levelForAttribEffect);
					_endlessStrikesTimer = Game.Def.gearPerkTimers.endlessStrikesCooldown;
				}
				// Knocks back every non-boss monster within the radius around the offset position,
				// which includes the struck monster if it is close enough. The effect then goes on
				// its own cooldown.
				if (_nobleBulwarkEffectTimer <= 0f && GetAttributeValue(Attrib.NobleBulwarkEffect) > 0f)
				{
					GearPerkTimers gearPerkTimers = Game.Def.gearPerkTimers;
					Vector3 vector = transform.position.AddOffset(gearPerkTimers.nobleBulwarkCollisionOffset);
					List<Monster> monstersInRadius = ActorFactory.GetMonstersInRadius(vector, gearPerkTimers.nobleBulwardCollisionRadius);
					for (int k = 0; k < monstersInRadius.Count; k++)
					{
						Monster monster = monstersInRadius[k];
						if (!monster.IsBoss)
						{
							monster.AddDamageForce(gearPerkTimers.nobleBulwarkKnockback);
						}
					}
					_nobleBulwarkEffectTimer = gearPerkTimers.nobleBulwarkEffectCooldown;
				}
			}
			// The weapon's damage subtype is the default, and Purifier overrides it with Light.
			// Only a None type can become Magical, through MagicDamageWeapon or Enchant, so
			// Purifier's Light is kept.
			DamageType damageType = Weapon_GearWeapon.GearDef.damageSubtype;
			if (HasStatusEffect(StatusEffectType.Purifier))
			{
				damageType = DamageType.Light;
			}
			if (damageType == DamageType.None)
			{
				float attributeValue5 = GetAttributeValue(Attrib.MagicDamageWeapon);
				if (attributeValue5 > 0f)
				{
					damageType = DamageType.Magical;
				}
				if (HasStatusEffect(StatusEffectType.Enchant))
				{
					damageType = DamageType.Magical;
				}
			}
			bool flag4 = flag || flag3;
			bool flag5 = m.monsterDef.rarity == MonsterRarity.Basic;
			bool flag6 = m.monsterDef.rarity == MonsterRarity.Elite;
			bool flag7 = m.monsterDef.rarity == MonsterRarity.Rare;
			bool flag8 = m.monsterDef.rarity == MonsterRarity.Unique;
			// flag9 covers Basic, Elite, Rare and Unique, so IgnoreArmorOnBERU also applies to
			// Basic monsters; IgnoreArmorOnBasic is limited to Basic alone.
			bool flag9 = flag5 || flag6 || flag7 || flag8;
			bool flag10 = flag5 && HasAttribVal(Attrib.IgnoreArmorOnBasic);
			bool flag11 = flag9 && HasAttribVal(Attrib.IgnoreArmorOnBERU);
			bool ignoresDefense = flag10 || flag11;
			// Vertical knockback starts at 0.1 and is scaled by KnockbackIncrease; horizontal
			// knockback is zero.
			DamageData damageData = new DamageData
			{
				amount = finalWeaponDamage,
				attackType = AttackType.Melee,
				damageType = damageType,
				source = this,
				knockbackX = 0f,
				knockbackY = GetModifiedKnockbackForce(0.1f),
				isCriticalHit = isCriticalHit,
				instantKill = flag4,
				playInstantKOEffect = flag4,
				ignoresDefense = ignoresDefense,
				fromPlayerWeapon = true
			};
			// The dodge roll is skipped when WeaponCantMiss is nonzero or the hit is an instant
			// kill. Slimes lose SlimeDodgeChanceDecrease from their dodge chance, and invisible
			// monsters always dodge. A miss shows a label and returns before any damage or proc.
			bool flag12 = GetAttributeValue(Attrib.WeaponCantMiss) == 0f;
			if (flag12 && !damageData.instantKill)
			{
				int num4 = (int)m.GetAttributeValue(Attrib.DodgeChance);
				if (m.monsterDef.type == MonsterType.Slime)
				{
					int num5 = (int)GetAttributeValue(Attrib.SlimeDodgeChanceDecrease);
					num4 -= num5;
				}
				if (global::CALNEVEL.Utils.Random.PassesRandomRoll(num4) || m.invisible)
				{
					Game.CreateBuffLabel(m.transform.position, LocalizationManager.GetText("ui_battle_missed"), UIInGameLabelType.Missed);
					return true;
				}
			}
			// Full HP is captured before the damage so flag15 marks a kill from full health in one
			// hit.
			bool flag13 = m.CurHP >= m.MaxHP;
			bool result = m.TakeDamage(damageData, null);
			bool flag14 = !m.IsAlive();
			bool flag15 = flag13 && flag14;
			// A stun can only be applied to a monster that survived the hit.
			if (!flag14)
			{
				float attributeValue6 = GetAttributeValue(Attrib.StunChanceOnMelee);
				if (global::CALNEVEL.Utils.Random.PassesRandomRoll((int)attributeValue6))
				{
					m.AddStatusEffect(new StatusEffect(StatusEffectType.Stun, this, GetLevel()));
				}
			}
			// One-hit rewards apply to instant kills and to kills from full health.
			if (damageData.instantKill || flag15)
			{
				float attributeValue7 = GetAttributeValue(Attrib.GainHPOnMonsterKOChance);
				// The kill-heal chance is passed as a float here, while most other rolls in this
				// method truncate to int first.
				if (attributeValue7 > 0f && global::CALNEVEL.Utils.Random.PassesRandomRoll(attributeValue7))
				{
					float attributeValue8 = GetAttributeValue(Attrib.GainHPOnMonsterKOAmount);
					HealHP(attributeValue8);
				}
				if (GetAttributeValue(Attrib.ExplosionOnSingleHitMeleeKill) > 0f)
				{
					int levelForAttribEffect2 = GetLevelForAttribEffect(Attrib.ExplosionOnSingleHitMeleeKill);
					Game.SpawnBattleEffect(BattleEffectType.Explode, this, levelForAttribEffect2, m.BodyPos);
				}
				int id = (int)GetAttributeValue(Attrib.OneHitAPGainChance);
				if (global::CALNEVEL.Utils.Random.PassesRandomRoll(id))
				{
					Game.AddDebugMessage("OneHitApGainChance");
					ModifyAP(1f, true);
				}
				if (GetAttributeValue(Attrib.Ruthless) > 0f)
				{
					int levelForAttribEffect3 = GetLevelForAttribEffect(Attrib.Ruthless);
					StatusEffect statusEffect = new StatusEffect(StatusEffectType.Ruthless, WeaponInst, levelForAttribEffect3);
					AddStatusEffect(statusEffect);
				}
				float attributeValue9 = GetAttributeValue(Attrib.OneHitKillSuperChargeIncrease);
				if (attributeValue9 > 0f)
				{
					ModSuper(attributeValue9);
				}
			}
			// These three procs roll whether or not the monster died, and each can target a
			// monster other than the one struck.
			int num7 = (int)GetAttributeValue(Attrib.ExplosionOnMeleeDamageChance);
			if (global::CALNEVEL.Utils.Random.PassesRandomRoll(num7))
			{
				int levelForAttribEffect4 = GetLevelForAttribEffect(Attrib.ExplosionOnMeleeDamageChance);
				Game.SpawnBattleEffect(BattleEffectType.Explode, this, levelForAttribEffect4, m.BodyPos);
			}
			int num8 = (int)GetAttributeValue(Attrib.IceOnMeleeDamageChance);
			if (global::CALNEVEL.Utils.Random.PassesRandomRoll(num8))
			{
				// Ice picks any monster in the on-screen list, with no alive check, and is skipped
				// when the list is empty.
				List<Monster> currentOnScreenMonsters = ActorFactory.currentOnScreenMonsters;
				if (currentOnScreenMonsters.Count > 0)
				{
					int index = UnityEngine.Random.Range(0, currentOnScreenMonsters.Count);
					Monster monster2 = currentOnScreenMonsters[index];
					int levelForAttribEffect5 = GetLevelForAttribEffect(Attrib.IceOnMeleeDamageChance);
					Game.SpawnBattleEffect(BattleEffectType.Ice, this, levelForAttribEffect5, monster2.BodyPos);
				}
			}
			int num9 = (int)GetAttributeValue(Attrib.DarkOnMeleeDamageChance);
			if (global::CALNEVEL.Utils.Random.PassesRandomRoll(num9))
			{
				// Dark picks a random on-screen monster that is still alive, and is skipped when
				// none qualifies.
				Monster monster3 = ActorFactory.RandomActiveMonsterOnScreen((Monster monster) => monster.IsAlive());
				if (monster3 != null)
				{
					int levelForAttribEffect6 = GetLevelForAttribEffect(Attrib.DarkOnMeleeDamageChance);
					Game.SpawnBattleEffect(BattleEffectType.Dark, this, levelForAttribEffect6, monster3.BodyPos);
				}
			}
			// Survivors receive the damage-over-time and debuff effects; the else branch gives the
			// kill rewards.
			if (m.IsAlive())
			{
				List<StatusEffect> statusEffectsOfType = GetStatusEffectsOfType(StatusEffectType.PoisonTouch);
				if (statusEffectsOfType.Count > 0)
				{
					StatusEffect statusEffect2 = statusEffectsOfType[0];
					// Poison level is the first PoisonTouch effect's level plus
					// PoisonLevelIncrease, while the optional slow keeps the unmodified level.
					StatusEffect status = new StatusEffect(StatusEffectType.Poison, this, GetModifiedPoisonValue(statusEffect2.level));
					m.AddStatusEffect(status);
					if (GetAttributeValue(Attrib.SlowPoisonedEnemies) > 0f)
					{
						StatusEffect status2 = new StatusEffect(StatusEffectType.Slow, this, statusEffect2.level);
						m.AddStatusEffect(status2);
					}
				}
				float attributeValue10 = GetAttributeValue(Attrib.PoisonChance);
				if (global::CALNEVEL.Utils.Random.PassesRandomRoll((int)attributeValue10))
				{
					int levelForAttribEffect7 = GetLevelForAttribEffect(Attrib.PoisonChance);
					StatusEffect status3 = new StatusEffect(StatusEffectType.Poison, this, GetModifiedPoisonValue(levelForAttribEffect7));
					m.AddStatusEffect(status3);
					if (GetAttributeValue(Attrib.SlowPoisonedEnemies) > 0f)
					{
						StatusEffect status4 = new StatusEffect(StatusEffectType.Slow, WeaponInst, levelForAttribEffect7);
						m.AddStatusEffect(status4);
					}
				}
				int num10 = (int)GetAttributeValue(Attrib.WeaponBleedChance);
				if (global::CALNEVEL.Utils.Random.PassesRandomRoll(num10))
				{
					int levelForAttribEffect8 = GetLevelForAttribEffect(Attrib.WeaponBleedChance);
					StatusEffect status5 = new StatusEffect(StatusEffectType.Bleed, this, levelForAttribEffect8);
					m.AddStatusEffect(status5);
				}
				// An active eviscerate always adds a bleed on a surviving target, in addition to
				// the forced crit above.
				if (eviscerateAbility != null)
				{
					StatusEffect status6 = new StatusEffect(StatusEffectType.Bleed, this, eviscerateAbility.StatusEffectLevel);
					m.AddStatusEffect(status6);
				}
				if (GetAttributeValue(Attrib.Dismantle) > 0f && !m.IsBoss)
				{
					int levelForAttribEffect9 = GetLevelForAttribEffect(Attrib.Dismantle);
					StatusEffect status7 = new StatusEffect(StatusEffectType.Dismantle, WeaponInst, levelForAttribEffect9);
					m.AddStatusEffect(status7);
				}
			}
			else
			{
				int num11 = (int)GetAttributeValue(Attrib.APGainOnMeleeKillChance);
				if (global::CALNEVEL.Utils.Random.PassesRandomRoll(num11))
				{
					Game.AddDebugMessage("APGainOnMeleeKillChance");
					ModifyAP(1f, true);
				}
				if (m.monsterDef.type == MonsterType.Undead)
				{
					float attributeValue11 = GetAttributeValue(Attrib.UndeadMeleeKillRecoverHealth);
					if (attributeValue11 > 0f)
					{
						float attributeValue12 = m.GetAttributeValue(Attrib.Health);
						// Heals a percentage of the undead monster's max health, e.g. 80 health at
						// 10% heals 8.
						float num12 = attributeValue12 * (attributeValue11 / 100f);
						if (num12 > 0f)
						{
							HealHP(num12);
						}
					}
				}
				if (GetAttributeValue(Attrib.Bloodlust) > 0f)
				{
					StatusEffect status8 = new StatusEffect(StatusEffectType.Bloodlust, this, GetLevel());
					AddStatusEffect(status8);
				}
			}
			return result;
		}

		/// <summary>
		/// Heals a share of the HP the monster lost, with a floor of 1, e.g. 50 removed at 4% heals
		/// 2.
		/// </summary>
		public void OnMonsterTakeMeleeDamage(float hpRemoved)
		{
			float attributeValue = GetAttributeValue(Attrib.GainHpOnMonsterDamageChance);
			if (global::CALNEVEL.Utils.Random.PassesRandomRoll(attributeValue))
			{
				float attributeValue2 = GetAttributeValue(Attrib.GainHpOnMonsterDamagePercent);
				float num = global::UnityEngine.Mathf.Max(hpRemoved * (attributeValue2 / 100f), 1f);
				HealHP(num);
			}
		}

		/// <summary>
		/// Percentage increase on the base force, e.g. 0.1 with 50 gives 0.15.
		/// </summary>
		public float GetModifiedKnockbackForce(float knockbackAmount)
		{
			float attributeValue = GetAttributeValue(Attrib.KnockbackIncrease);
			return knockbackAmount * (1f + attributeValue / 100f);
		}

		/// <summary>
		/// Adds PoisonLevelIncrease, truncated to int, to the given level.
		/// </summary>
		public int GetModifiedPoisonValue(int initialPoisonlevel)
		{
			int num = (int)GetAttributeValue(Attrib.PoisonLevelIncrease);
			return initialPoisonlevel + num;
		}

		/// <summary>
		/// Sums critical chance from the base value, a bonus when three or fewer monsters are on
		/// screen, the bonus for weak targets, the stored dodge bonus and the axe bonus. Calling it
		/// clears _critChanceIncreaseOnDodge, so the dodge bonus is used by only one call.
		/// </summary>
		private float GetCriticalChance(Monster monster = null)
		{
			float num = GetAttributeValue(Attrib.CriticalChance);
			if (ActorFactory.currentOnScreenMonsters.Count <= 3)
			{
				float attributeValue = GetAttributeValue(Attrib.CritChance3OrLessEnemies);
				num += attributeValue;
				Game.AddDebugMessage("CritChance3OrLessEnemies");
			}
			if (monster != null && monster.IsWeak())
			{
				float attributeValue2 = GetAttributeValue(Attrib.CritChanceOnWeak);
				num += attributeValue2;
			}
			num += _critChanceIncreaseOnDodge;
			if (_critChanceIncreaseOnDodge > 0f)
			{
				_critChanceIncreaseOnDodge = 0f;
			}
			if (WeaponInst != null && WeaponInst.GearDef.subtype == GearSubtype.Axe)
			{
				num += GetAttributeValue(Attrib.IncCritChanceWieldingAxes);
			}
			// The berserk bonus is a product, so it adds nothing unless both attributes are
			// nonzero.
			return num + GetAttributeValue(Attrib.GoneBeserkCritChance) * GetAttributeValue(Attrib.PPGoneBeserkActive);
		}

		/// <summary>
		/// Flat damage is weapon Damage + CurrentAP * ApToAttackIncrease + BonusDamage, and
		/// percentages sum in num4. Example: weapon 10, AP 2 at 1.5, bonus 2 gives 15. Strength 30
		/// with a flat cap of 20 at 0.5 adds 10; a percent cap of 50 at factor 1 adds 30; mastery
		/// 10 brings num4 to 40. (15 + 10) * 1.4 = 35, and Weakened 20 reduces that to 28.
		/// </summary>
		public static float GetDamage(Attributes attribute, GearInstance weapon, Player player)
		{
			float num = weapon.attributes.GetAttributeValue(Attrib.Damage);
			float num2 = 0f;
			float attributeValue = player.GetAttributeValue(Attrib.CurrentAP);
			float num3 = attributeValue * player.GetAttributeValue(Attrib.ApToAttackIncrease);
			num2 += num3;
			num2 += player.GetAttributeValue(Attrib.BonusDamage);
			num += num2;
			float num4 = 0f;
			num4 += GetWeaponMasteryMultiplier(attribute, weapon.GearDef);
			float attributeValue2 = player.GetAttributeValue(Attrib.Strength);
			if (player != null && player.GetAttributes() != null)
			{
				float hPRatio = player.GetHPRatio();
				// Pendulum adds flat damage above half HP, and Crest Strike adds a percentage only
				// at full HP.
				if (hPRatio > 0.5f)
				{
					num += player.GetAttributeValue(Attrib.PendulumATK);
				}
				if (hPRatio >= 1f)
				{
					num4 += player.GetAttributeValue(Attrib.CrestStrikeBonusAttackDmg);
				}
				// The low-health strength bonus is added before the caps below, so it is capped
				// along with base strength.
				if (player.isLowHealth)
				{
					attributeValue2 += player.GetAttributeValue(Attrib.IncSTRLess20PercentHP);
					if (player.isCriticalHealth)
					{
						num4 += player.GetAttributeValue(Attrib.PPToTheDeathCriticalHPATKIncrease);
					}
				}
				if (player.HasStatusEffect(StatusEffectType.Ragnarok))
				{
					num4 += GetStatusEffectValueOnActor(player, StatusEffectType.Ragnarok, Attrib.Damage);
				}
			}
			// Strength is applied twice, each time with its own cap: once as flat damage and once
			// as a percentage.
			float num5 = global::UnityEngine.Mathf.Min(attributeValue2, Game.Def.strengthConstantModifierCapMaxPoints);
			float num6 = num5 * Game.Def.strengthConstantModifier;
			float num7 = global::UnityEngine.Mathf.Min(attributeValue2, Game.Def.strengthMaxAttributeAmount);
			float num8 = num7 * Game.Def.strengthFactor;
			num4 += num8;
			float num9 = (num + num6) * (1f + num4 / 100f);
			// Mastery and WeakenedDamagePercent are read from the attribute parameter; the other
			// values come from the player.
			return num9 * (1f - attribute.GetAttributeValue(Attrib.WeakenedDamagePercent) / 100f);
		}

		/// <summary>
		/// Returns a percentage sum that GetFinalWeaponDamage applies as 1 + sum / 100.
		/// </summary>
		private float GetInGameDamageModifiers(Monster monster)
		{
			float num = 0f;
			float attributeValue = GetAttributeValue(Attrib.FervorValue);
			if (attributeValue > 0f)
			{
				// Fervor grows as HP falls, e.g. at 25% HP with value 20 it adds 0.75 * 20 = 15.
				float num2 = (1f - _hpRatio) * attributeValue;
				num += num2;
			}
			if (Game.GetNumberOfPlayers() == 1)
			{
				float attributeValue2 = GetAttributeValue(Attrib.SoloMeleeDamageIncrease);
				num += attributeValue2;
			}
			int count = ActorFactory.currentOnScreenMonsters.Count;
			// The 10+ and 5+ checks are independent, so ten or more monsters earn both bonuses, as
			// well as the per-monster bonus below.
			if (count >= 10)
			{
				float attributeValue3 = GetAttributeValue(Attrib.BonusDamage10PlusEnemiesOnScreen);
				num += attributeValue3;
				Game.AddDebugMessage("BonusDamage10PlusEnemiesOnScreen");
			}
			if (count >= 5)
			{
				float attributeValue4 = GetAttributeValue(Attrib.BonusDamage5PlusEnemiesOnScreen);
				num += attributeValue4;
				Game.AddDebugMessage("BonusDamage5PlusEnemiesOnScreen");
			}
			if (count > 0)
			{
				float attributeValue5 = GetAttributeValue(Attrib.BonusDamageEveryEnemyOnScreen);
				num += attributeValue5 * (float)count;
			}
			int numberOfItemsOnCooldown = GetNumberOfItemsOnCooldown();
			// Adds a bonus for each battle item currently on cooldown.
			if (numberOfItemsOnCooldown > 0)
			{
				float attributeValue6 = GetAttributeValue(Attrib.ItemCooldownDamageIncrease);
				num += attributeValue6 * (float)numberOfItemsOnCooldown;
			}
			if (battleTool.GetCooldownPercent() > 0f)
			{
				num += GetAttributeValue(Attrib.DamageIncreasePercentWhenToolOnCooldown);
			}
			float attributeValue7 = GetAttributeValue(Attrib.Anticipation);
			// Anticipation applies only while its timer is at or below zero.
			if (attributeValue7 > 0f && _anticipationTimer <= 0f)
			{
				num += attributeValue7;
			}
			float attributeValue8 = GetAttributeValue(Attrib.DamageMod);
			num += attributeValue8;
			num += GetAllStatusEffectDamageModifiers();
			return num + GetMonsterDamageModifiers(monster);
		}

		/// <summary>
		/// Sums the Damage attribute over every instance of five buff types on this player, so
		/// stacked instances add together.
		/// </summary>
		public float GetAllStatusEffectDamageModifiers()
		{
			float num = 0f;
			num += GetStatusEffectValueOnActor(this, StatusEffectType.Enchant, Attrib.Damage);
			num += GetStatusEffectValueOnActor(this, StatusEffectType.Ruthless, Attrib.Damage);
			num += GetStatusEffectValueOnActor(this, StatusEffectType.Bloodlust, Attrib.Damage);
			num += GetStatusEffectValueOnActor(this, StatusEffectType.PhoenixRising, Attrib.Damage);
			return num + GetStatusEffectValueOnActor(this, StatusEffectType.Warcry, Attrib.Damage);
		}

		/// <summary>
		/// Returns 0 when the actor has no effects of the type or the list is null.
		/// </summary>
		public static float GetStatusEffectValueOnActor(Actor actor, StatusEffectType type, Attrib attrib)
		{
			float num = 0f;
			List<StatusEffect> statusEffectsOfType = actor.GetStatusEffectsOfType(type);
			if (statusEffectsOfType != null)
			{
				for (int i = 0; i < statusEffectsOfType.Count; i++)
				{
					num += statusEffectsOfType[i].GetAttributeValue(attrib);
				}
			}
			return num;
		}

		private float GetMonsterDamageModifiers(Monster monster)
		{
			float num = 0f;
			// The type checks are exclusive in order: Goblin, then Undead, then the Magi subtype,
			// so a Magi goblin gets only the goblin bonus. The boss, flying, poisoned and
			// HP-threshold bonuses stack freely.
			if (monster.monsterDef.type == MonsterType.Goblin)
			{
				float attributeValue = GetAttributeValue(Attrib.GoblinMeleeDamageIncrease);
				num += attributeValue;
			}
			else if (monster.monsterDef.type == MonsterType.Undead)
			{
				float attributeValue2 = GetAttributeValue(Attrib.UndeadMeleeDamageIncrease);
				num += attributeValue2;
			}
			else if (monster.monsterDef.subtype == MonsterSubType.Magi)
			{
				float attributeValue3 = GetAttributeValue(Attrib.WizardMeleeDamageIncrease);
				num += attributeValue3;
			}
			if (monster.IsBoss)
			{
				float attributeValue4 = GetAttributeValue(Attrib.BossMeleeDamageIncrease);
				num += attributeValue4;
			}
			if (monster.monsterDef.isFlying)
			{
				float attributeValue5 = GetAttributeValue(Attrib.FlyingMeleeDamageIncrease);
				num += attributeValue5;
			}
			if (monster.HasStatusEffect(StatusEffectType.Poison))
			{
				float attributeValue6 = GetAttributeValue(Attrib.PoisonedEnemyDamageIncrease);
				num += attributeValue6;
			}
			float currentHPRatio = monster.CurrentHPRatio;
			// A monster at full HP and at or below 25% are separate thresholds; both can never
			// apply at once.
			if (currentHPRatio >= 1f)
			{
				float attributeValue7 = GetAttributeValue(Attrib.FullEnemyHealthDamageIncrease);
				num += attributeValue7;
			}
			if (currentHPRatio <= 0.25f)
			{
				num += GetAttributeValue(Attrib.BonusDmgEnemyLess25PercHP);
			}
			// ShadowTouch and Amplify are read from the monster, so these bonuses come from
			// debuffs on the target.
			num += GetStatusEffectValueOnActor(monster, StatusEffectType.ShadowTouch, Attrib.Damage);
			return num + GetStatusEffectValueOnActor(monster, StatusEffectType.Amplify, Attrib.Damage);
		}

		/// <summary>
		/// Light, Dark, Earth and Magical return their own increase. Fire, Ice and Lightning add
		/// the evaluated elemental exclusivity bonus that CheckElementalExclusivity writes. Any
		/// other type returns 0.
		/// </summary>
		public float GetDamageTypeModifer(DamageType damageType)
		{
			float num = 0f;
			if (damageType == DamageType.Light)
			{
				return GetAttributeValue(Attrib.LightDamageIncrease);
			}
			if (damageType == DamageType.Dark)
			{
				return GetAttributeValue(Attrib.DarkDamageIncrease);
			}
			if (damageType == DamageType.Fire)
			{
				num = GetAttributeValue(Attrib.FireDamageIncrease);
				num += GetAttributeValue(Attrib.EvaluatedElementalExlusivityBonus);
			}
			else if (damageType == DamageType.Ice)
			{
				num = GetAttributeValue(Attrib.IceDamageIncrease);
				num += GetAttributeValue(Attrib.EvaluatedElementalExlusivityBonus);
			}
			else if (damageType == DamageType.Lightning)
			{
				num = GetAttributeValue(Attrib.LightningDamageIncrease);
				num += GetAttributeValue(Attrib.EvaluatedElementalExlusivityBonus);
			}
			else if (damageType == DamageType.Earth)
			{
				return GetAttributeValue(Attrib.EarthDamageIncrease);
			}
			if (damageType == DamageType.Magical)
			{
				return GetAttributeValue(Attrib.MagicalDamageIncrease);
			}
			return num;
		}

		/// <summary>
		/// A null ability only clears _currentAbility; the perk tracking below needs an ability.
		/// </summary>
		public void SetCurrentAbility(BattleAbility ability)
		{
			_currentAbility = ability;
			if (ability != null)
			{
				if (GetAttributeValue(Attrib.ChainCast) > 0f)
				{
					// Chain cast counts repeats of the same ability, up to 3; a different ability
					// restarts the count at 0, so its first cast gets no reduction. The reduction
					// is max(10% of cooldown, 1) * count, e.g. a 20 s cooldown on the third
					// straight cast (count 2) loses 4 s.
					if (ability.AbilityDef.id != _chainCastSkillLastAbilityDefId)
					{
						_chainCastSkillLastAbilityDefId = ability.AbilityDef.id;
						_chainCastSkillCastAmount = 0;
					}
					else
					{
						_chainCastSkillCastAmount++;
					}
					_chainCastSkillCastAmount = global::UnityEngine.Mathf.Min(_chainCastSkillCastAmount, 3);
					float modifiedCooldownTime = BattleAbility.GetModifiedCooldownTime(this, ability.AbilityDef);
					float num = global::UnityEngine.Mathf.Max(modifiedCooldownTime * 0.1f, 1f);
					num *= (float)_chainCastSkillCastAmount;
					ability.ReduceCooldown(num);
				}
				float attributeValue = GetAttributeValue(Attrib.MindSurge);
				if (attributeValue > 0f)
				{
					// Mind surge: a cast with the timer idle starts the window with count 1, and a
					// second cast inside the window grants AP equal to the attribute and resets
					// both values.
					if (_mindSurgeSkillTimer <= 0f)
					{
						_mindSurgeSkillTimer = Game.Def.mindSurgeSkillTimer;
						_mindSurgeSkillCastCounter = 1;
					}
					else
					{
						_mindSurgeSkillCastCounter++;
						if (_mindSurgeSkillCastCounter >= 2)
						{
							_mindSurgeSkillTimer = 0f;
							_mindSurgeSkillCastCounter = 0;
							ModifyAP(attributeValue, true);
						}
					}
				}
				// Pyromaniac tracking: the first fire ability is stored, and a different fire
				// ability cast while one is stored records the stat and clears the stored one.
				// Repeating the same ability changes nothing.
				if (this == Game.player && ability.AbilityDef.damageSubtype == DamageType.Fire)
				{
					if (_currentPyromaniacAbility == null)
					{
						_currentPyromaniacAbility = ability;
						_currentPyromaniacTimer = Game.Def.pyromaniacPerkTimer;
					}
					else if (_currentPyromaniacAbility.AbilityDef.id != ability.AbilityDef.id)
					{
						PlayerStatManager.IncrementStat(PlayerStat.UseAbilityFireWithinOneSecond);
						_currentPyromaniacTimer = 0f;
						_currentPyromaniacAbility = null;
					}
				}
			}
		}

		/// <summary>
		/// slotIndex must be a valid index into _abilities. The previous ability is cleaned up
		/// before it is replaced, and the new one is bound to this player.
		/// </summary>
		public void SetBattleAbility(int slotIndex, BattleAbility ability)
		{
			if (_abilities[slotIndex] != null)
			{
				_abilities[slotIndex].Cleanup();
			}
			_abilities[slotIndex] = ability;
			if (ability != null)
			{
				ability.SetPlayer(this);
			}
		}

		/// <summary>
		/// The bonus is kept only when the array is non-empty and every filled slot deals Fire,
		/// Lightning or Ice; empty slots do not break it. This must run again after slots change,
		/// because GetDamageTypeModifer reads only the stored value.
		/// </summary>
		public void CheckElementalExclusivity()
		{
			bool flag = _abilities.Length > 0;
			for (int i = 0; i < _abilities.Length; i++)
			{
				if (_abilities[i] != null && _abilities[i].AbilityDef.damageSubtype != DamageType.Fire && _abilities[i].AbilityDef.damageSubtype != DamageType.Lightning && _abilities[i].AbilityDef.damageSubtype != DamageType.Ice)
				{
					flag = false;
					break;
				}
			}
			attributes.SetBaseValue(Attrib.EvaluatedElementalExlusivityBonus, flag ? attributes.GetAttributeValue(Attrib.ElementalExclusivityBonus) : 0f);
		}

		/// <summary>
		/// Returns null for an out-of-range index instead of throwing.
		/// </summary>
		public BattleAbility GetBattleAbility(int index)
		{
			if (index < 0 || index >= _abilities.Length)
			{
				return null;
			}
			return _abilities[index];
		}

		/// <summary>
		/// Resets every filled slot, then clears the current ability.
		/// </summary>
		public void ResetBattleAbilities()
		{
			for (int i = 0; i < _abilities.Length; i++)
			{
				if (_abilities[i] != null)
				{
					_abilities[i].Reset();
				}
			}
			SetCurrentAbility(null);
		}

		/// <summary>
		/// Clears every ability cooldown and flashes the buttons of only those abilities that were
		/// cooling down.
		/// </summary>
		public void ResetBattleAbilitiesCooldowns()
		{
			for (int i = 0; i < _abilities.Length; i++)
			{
				BattleAbility battleAbility = _abilities[i];
				if (battleAbility != null && battleAbility.currentCooldownTime > 0f)
				{
					battleAbility.currentCooldownTime = 0f;
					if (battleAbility.button != null)
					{
						battleAbility.button.PlayButtonFlashEffect();
					}
				}
			}
		}

		public bool HasAbilityOnCooldown()
		{
			bool result = false;
			for (int i = 0; i < _abilities.Length; i++)
			{
				BattleAbility battleAbility = _abilities[i];
				if (battleAbility != null && battleAbility.currentCooldownTime > 0f)
				{
					result = true;
					break;
				}
			}
			return result;
		}

		public bool HasItemOnCooldown()
		{
			bool result = false;
			for (int i = 0; i < _battleItems.Length; i++)
			{
				BattleItem battleItem = _battleItems[i];
				if (battleItem != null && battleItem.IsOnCooldown())
				{
					result = true;
					break;
				}
			}
			return result;
		}

		public bool HasToolOnCooldown()
		{
			bool result = battleTool != null && battleTool.GetCooldownPercent() > 0f;
			return result;
		}

		public void ResetToolCooldown()
		{
			if (battleTool != null)
			{
				// A very large reduction is used to finish whatever cooldown remains.
				battleTool.ReduceCooldown(999999f);
			}
		}

		/// <summary>
		/// The slot indices are shuffled so the first on-cooldown ability found is a random one;
		/// only that one is reset. Returns false when none is cooling down.
		/// </summary>
		public bool ResetRandomBattleAbilityCooldowns()
		{
			bool result = false;
			int[] array = new int[_abilities.Length];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = i;
			}
			array.Shuffle();
			for (int j = 0; j < array.Length; j++)
			{
				BattleAbility battleAbility = _abilities[array[j]];
				if (battleAbility != null && battleAbility.currentCooldownTime > 0f)
				{
					battleAbility.currentCooldownTime = 0f;
					if (battleAbility.button != null)
					{
						battleAbility.button.PlayButtonFlashEffect();
					}
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Works the same way as the ability version, but clears an item through ReduceCooldown.
		/// </summary>
		public bool ResetRandomItemCooldowns()
		{
			bool result = false;
			int[] array = new int[_battleItems.Length];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = i;
			}
			array.Shuffle();
			for (int j = 0; j < array.Length; j++)
			{
				BattleItem battleItem = _battleItems[array[j]];
				if (battleItem != null && battleItem.IsOnCooldown())
				{
					battleItem.ReduceCooldown(999999f);
					if (battleItem.button != null)
					{
						battleItem.button.PlayButtonFlashEffect();
					}
					result = true;
					break;
				}
			}
			return result;
		}

		public float GetCurrentHP()
		{
			return GetAttributeValue(Attrib.CurrentHealth);
		}

		public override float GetMaxHP()
		{
			return GetAttributeValue(Attrib.Health);
		}

		public void ClampCurrentHp()
		{
			MaxCurValueClamp(Attrib.CurrentHealth, Attrib.Health, ref _hpRatio);
		}

		public void ClampCurrentAp()
		{
			MaxCurValueClamp(Attrib.CurrentAP, Attrib.AbilityPoints, ref _apRatio);
		}

		/// <summary>
		/// Caps the current value at the max, stores cur / max in ratio and writes the capped value
		/// back as the base value. The HUD refreshes only when the ratio changed. A max of 0 makes
		/// the float division give NaN or infinity rather than throw.
		/// </summary>
		private void MaxCurValueClamp(Attrib cur, Attrib max, ref float ratio)
		{
			float attributeValue = GetAttributeValue(cur);
			float attributeValue2 = GetAttributeValue(max);
			attributeValue = global::UnityEngine.Mathf.Min(attributeValue, attributeValue2);
			float num = ratio;
			ratio = attributeValue / attributeValue2;
			attributes.SetBaseValue(cur, attributeValue);
			if (num != ratio)
			{
				ScreenHUD.instance.RefreshUI();
			}
		}

		/// <summary>
		/// Returns the ratio cached by ClampCurrentHp, not a fresh calculation.
		/// </summary>
		public float GetHPRatio()
		{
			return _hpRatio;
		}

		/// <summary>
		/// Counts any of the three death-related states as dead or dying.
		/// </summary>
		public bool IsDeadOrDying()
		{
			return state == PlayerState.DeadWait || state == PlayerState.Dying || state == PlayerState.Dead;
		}
	}
}
