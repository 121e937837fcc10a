/*
 * Runs the player's in-battle lifecycle: the two revive animation coroutines that end in a shared
 * PostRevive step, the Reset that prepares a new battle run, and the helpers it relies on. Reset
 * builds per-attribute lookup tables from equipped gear and class skills, and
 * GetLevelForAttribEffect later reads them to pick a level for an attribute's effect. Lane changes
 * start in SwapLane, and SwappedLaneComplete handles their aftermath. Animation calls fan out from
 * the body animator to every non-empty gear animator, and GetMonsterModifier adds up the slowdown
 * that nearby live monsters apply to the player.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using PRIDALIN;
using PRIDALIN.DQ2;

namespace CALNEVEL
{
	public partial class Player : Actor
	{
		/// <summary>
		/// Shared last step of both revive coroutines. It sets health to a floor first, starts a
		/// gradual refill toward reviveHealth, then adds the status effects, sound, visuals and a
		/// knockback burst. OnRevive listeners run before inReviveSequence is cleared, so they
		/// still see the player as mid-revive.
		/// </summary>
		private void PostRevive( float reviveHealth)
		{
			float maxHP = this.GetMaxHP();
			// The floor can never exceed max HP. For example, minReviveHealth 50 with max HP 30
			// gives 30.
			float minHealthValue = System.Math.Min(Game.def.minReviveHealth, maxHP);
			// Capping the target keeps RefillLife from ramping past max HP.
			reviveHealth = System.Math.Min(reviveHealth, maxHP);

			attributes.SetBaseValue(Attrib.CurrentHealth, minHealthValue); // Revive you!
			// If reviveHealth is at or below the floor, RefillLife only refreshes the HP/AP ratios
			// and health stays at the floor.
			StartCoroutine(RefillLife(reviveHealth, minHealthValue));
			this.state = PlayerState.Alive;
			this.currentAcceleration = GetAcceleration();
			if (GetAttributeValue(Attrib.PPPhoenixRisingATKBoost) > 0)
			{
				this.AddStatusEffect(new StatusEffect(StatusEffectType.PhoenixRising,this, GetLevel()));
			}
			SetShadowLocalY(0.15f);
			this.PlayAnimation(Player.ANIM_Run);
			// Every revive grants an Invulnverable status effect alongside any Phoenix Rising
			// boost.
			StatusEffect statusEffect = new StatusEffect(StatusEffectType.Invulnverable, this, GetLevel());
			AddStatusEffect(statusEffect);
			Audio.PlaySound(SoundFXType.BattleGameOverReignite);
			Game.CreateGenEffect(CenterPos, GenEffectType.TrueVirtue, -1, transform);
			// A fixed 20-damage burst out to radius 4 that knocks back monsters around the revive
			// point.
			Game.DamageMonstersInRadius(transform.position, new DamageData { amount = 20f, attackType = AttackType.Other, minimumRadius = 0f, maximumRadius = 4f, knockBack = true, knockbackY = 0.3f });
			if (OnRevive != null)
			{
				OnRevive();
			}
			this.inReviveSequence = false;
		}
		/// <summary>
		/// Angelic revive sequence: a life beam, then a cherub that sways down onto the player,
		/// then wings and feathers, and finally PostRevive. The total length depends on frame
		/// timing.
		/// </summary>
		public IEnumerator AngleicReviveCR(float reviveHealth)
		{
			Audio.PlaySound(SoundFXType.BattleReviveSequence);
			GenEffect lifeBeam = Game.CreateGenEffect(transform.position, GenEffectType.LifeBeam);
			yield return new WaitForSeconds(0.8f);
			// The cherub starts 4 units above the player and stops 1 unit above, so at 2.25 units
			// per second it descends for about 3 / 2.25 ≈ 1.33 s.
			GenEffect cherub = Game.CreateGenEffect(transform.position.AddOffset(new Vector2(0f, 4f)), GenEffectType.Cherub);
			float cherubVelocityY = -2.25f;
			Vector3 targetPosition = transform.position.AddOffset(new Vector2(0f, 1f));
			float currentX = 0f;
			// The sway is centred on the player's x as it was when the descent began.
			float originalX = transform.position.x;
			float particleTimer = 0f;
			// The descent runs on Game.dt, so frame timing sets both its speed and how long it
			// lasts.
			while (cherub.transform.position.y > targetPosition.y)
			{
				float dt = Game.dt;

				Vector3 position = cherub.transform.position;
			
				currentX += dt;
				// Sine sway with amplitude 0.5 and angular speed 7 rad/s, which gives a period of
				// about 0.9 s.
				float offsetX  = (Mathf.Sin(currentX * 7f) * 0.5f);
				position.x = originalX + offsetX;
				position.y += cherubVelocityY * dt;

				cherub.transform.position = position;

				particleTimer += dt;

				// Drops a glint roughly every 0.25 s, placed up to 0.25 sideways and 0.5–1.0 above
				// the cherub.
				if (particleTimer > 0.25f)
				{
					float randomX = UnityEngine.Random.Range(-0.25f, 0.25f);
					float randomY = 1f + UnityEngine.Random.Range(-0.5f, 0f);
					Game.CreateGenEffect(cherub.transform.position.AddOffset(new Vector2(randomX, randomY)), GenEffectType.EmberOfLightGlint1);
					particleTimer = 0f;
				}

				yield return null;
			}
			cherub.Kill();
			Game.CreateGenEffect(transform.position.AddOffset(new Vector2(0f, 1f)), GenEffectType.CherubEnd);
		
			GenEffect wings = Game.CreateGenEffect(transform.position, 	GenEffectType.Wings);
			// Five glints at random offsets. Each one fires 0.4–0.9 s later and reads the player's
			// position at that moment.
			for (int i = 0; i < 5; i++)
			{
				float randomX = UnityEngine.Random.Range(-0.5f, 0.5f);
				float randomY = 1f + UnityEngine.Random.Range(-0.5f, 0.5f);
				float randomTime = UnityEngine.Random.Range(0.4f, 0.9f);
				Game.DelayedFunction(() =>
				{
					Game.CreateGenEffect(transform.position.AddOffset(new Vector2(randomX, randomY)), GenEffectType.EmberOfLightGlint1);
				}, randomTime);
			}

			SpawnFeathers(GenEffectType.BlueFeather0, -1.5f);
			SpawnFeathers(GenEffectType.BlueFeather1, DEFAULT_CRITICAL_DAMAGE);

			// Gives the delayed glints and feathers time to play before the beam and wings are
			// removed.
			yield return new WaitForSeconds(1.2f);

			lifeBeam.Kill();
			wings.Kill();

			PostRevive(reviveHealth);
		}

		/// <summary>
		/// Ember revive sequence. It waits for the EmberRevive clip to finish, spawns an ember at
		/// the head, and runs PostRevive once Game.EmberMergeCR completes.
		/// </summary>
		public IEnumerator EmberReviveCR(float reviveHealth)
		{
			GenEffect emberRevive = Game.CreateGenEffect(CenterPos, GenEffectType.EmberRevive);
			yield return new WaitForSeconds(emberRevive.Sprite_TinyAnimator.CurrentClipTotalTime);

			GenEffect ember = Game.CreateGenEffect(HeadPos, GenEffectType.NPC_Ember);

			yield return Game.EmberMergeCR(ember);
			PostRevive(reviveHealth);

			yield return null;
		}

		/// <summary>
		/// Raises current health to destinationHealth over Game.def.reviveRefillTime, one frame at
		/// a time. For example, from 10 to 50 over 2 s, rate is 20/s, so a 0.016 s frame adds 0.32
		/// HP, and the last step is capped at 50. HP/AP ratios are refreshed after each write.
		/// </summary>
		private IEnumerator RefillLife(float destinationHealth, float curVal)
		{
			float health = this.GetCurrentHP();
			// Rate is fixed from the starting gap, so the ramp is linear in game time.
			float rate = (destinationHealth - health) / Game.def.reviveRefillTime;
			if (health < destinationHealth)
			{
				while (health < destinationHealth)
				{
					health = Mathf.Min(health + rate * Game.dt, destinationHealth);
					this.attributes.SetBaseValue(Attrib.CurrentHealth, health);
					this.RefreshRatios();
					yield return null;
				}
			}
			else
			{
				this.RefreshRatios();
			}
		}
	
		/// <summary>
		/// Schedules three feathers of the given type, each 0.6–1.0 s later, spread ±0.5 around
		/// xOffset relative to the player's position when it fires.
		/// </summary>
		private void SpawnFeathers(GenEffectType type, float xOffset)
		{


			for (int i = 0; i < 3; i++)
			{
				float randomX = UnityEngine.Random.Range(-0.5f, 0.5f);
				float randomY = UnityEngine.Random.Range(0f, DEFAULT_CRITICAL_DAMAGE);
				float randomTime = UnityEngine.Random.Range(0.6f, 1f);
				Game.DelayedFunction(() =>
				{
					Game.CreateGenEffect(transform.position.AddOffset(new Vector2(xOffset + randomX, randomY)), type);
				}, randomTime);
			}
		}

		/// <summary>
		/// The anticipation timer restarts from Game.Def.anticipationSkillTimer. It is reset here
		/// at battle start and after attack animations when the player has Anticipation.
		/// </summary>
		private void ResetAnticipationTimer()
		{
			_anticipationTimer = Game.Def.anticipationSkillTimer;
		}

		// Reset is the entry point of the battle instance
		public void Reset()
		{
		
			// Returns lane, position, movement, revive counters and every perk and skill timer to
			// its starting value before the systems below are rebuilt.
			this.state = PlayerState.Alive;
			this.currentLane = LanePosition.CenterLane;
			this._targetLane = LanePosition.CenterLane;
			this._currentLaneTransitionTime = 0;
			this.onSection = Map.currentSection;
			this.reachedOutpostCenter = false;
			this.leavingOutpost = false;
			this.currentArea = null;
			this.transform.position = Vector3.zero;
			this.distanceOnSection = 0f;
			this.encounteredAndFacingBoss = false;
			_restorationSkillDistanceTicker = 0f;
			_perkDistanceUnlockTicker = 0f;
			_mindSurgeSkillTimer = 0f;
			currentShield = 0f;
			_mindSurgeSkillCastCounter = 0;
			_chainCastSkillLastAbilityDefId = -1;
			_chainCastSkillCastAmount = 0;
			_BombOnDodgeProcTimer = 0f;
			_deathWaitTime = 0f;
			_blockActiveTime = 0f;
			_blockCooldownTime = 0f;
			_flashTimer = 0f;
			this.currentAcceleration = this.GetAcceleration();
			eviscerateAbility = null;
			this.gearDropTicker = 0f;
			this.gainAPOn25HPLossTicker = 0f;
			this._currentPyromaniacTimer = 0f;
			this._currentPyromaniacAbility = null;
			this.freeRevivesUsed = 0;
			this.inReviveSequence = false;
			lastDitchTimer = 0f;
			_lastBreathTimer = 0f;
			_safetyMeasuresTimer = 0f;
			weaponSwingId = 0;
			_terrorVeilTimer = 0f;
			_spectralRaimentTimer = 0f;
			_endlessStrikesTimer = 0f;
			_nobleCrownTimer = 0f;
			_omniHelmHitCounter = 0;
			_staticShockAttackTimer = 0f;
			_staticShockAttackCounter = 0;
			_brillianceMantleTimer = 0f;
			_theEndTimer = 0f;
			_quakeOnAttackTimer = 0f;
			theAbsoluteEffectTimer = 0f;
			_nobleBulwarkEffectTimer = 0f;
			_solarFlareAttackTimer = 0f;
			_sovereignMailTimer = 0f;
			_azureTimer = 0f;
			_nightmaresEmbraceTimer = 0f;
			_thunderPlateHitCounter = 0;
			_isDoubleStriking = false;
			_tripleStrikeSwingsLeft = 0;
			_sceneStoppingForce = 0f;
			laneSwappingDisabled = false;

			this.jumpHeight = 0f;
			this.playFootStepSFX = false;
			this.finalVelocity = 0;
			currentIdleAnimName = ANIM_Idle;
			currentJumpAirTime = 0f;
			currentJumpHoldTime = 0f;
			trueAttackCounter = 0;
			gaurdianAngelTimer = 0f;
			apGainEvery25m = 0;
			shieldGainEvery100m = 0;
			Invincible = false;

			// Auto mode only exists in some sessions, so it is initialised only when present.
			if (Game.autoMode != null)
			{
				Game.autoMode.Init(this);
			}

			// Releases any bow effect from the previous run and drops attached parasites.
			GenEffect.IfNotNullKill(ref bow);
			parasites.Clear();
			tinySpriteBody.Init(Body_SpriteRenderer);
			tinySpriteArmor.Init(Armor_SpriteRenderer);
			tinySpriteHelmet.Init(Helmet_SpriteRenderer);
			tinySpriteWeapon.Init(Weapon_SpriteRenderer);
			UpdateJumpHeight();
			SetAlpha(1f);
			ShowShadow(true);
			SetShadowLocalY(0.15f);
			ResetAnticipationTimer();
			SetTrailType(FootStepType.Dust, 0);
			ClearStatusEffects();
			this.PlayAnimation(Player.ANIM_Run);
			
			// _characterClass has to be set before CreateSuperButton, which picks the super
			// ability from it.
			this._characterClass = _classInst.classDefId;
			_usedItems.Clear();
			SpecialAttackDef special = SpecialAttackDefs.GetDefOfId(WeaponInst.GearDef.specialAttackId);
			specialAttack.Init(special, this);
			specialAttack.ResetSpecial();
			ResetBattleAbilities();
			// Attributes are rebuilt before ResetHPAndAP, so current HP and AP are filled to the
			// freshly computed maxima.
			RefreshAttributes();
			ResetHPAndAP();
			CreateSuperButton();
			CreateBattleTool();
			this.equippedGear = _classInst.GetEquippedGear();
			// Maps each attribute to the gear pieces that give it a non-zero value. Every
			// attribute index below 375 is checked on every equipped piece, and a piece is listed
			// once per attribute it affects. GetLevelForAttribEffect reads this map.
			_attribToGearMap.Clear();
			for (int i = 0; i < equippedGear.Count; i++)
			{
				GearInstance gear = equippedGear[i];
				for (int j = 0; j < 375; j++)
				{
					Attrib attrib = (Attrib)j;
					float attribValue = gear.attributes.GetAttributeValue(attrib);
					if (attribValue == 0f) continue;
					if (!_attribToGearMap.ContainsKey(attrib))
					{
						_attribToGearMap.Add(attrib, new List<GearInstance>());
					}
					_attribToGearMap[attrib].Add(gear);

				}
			}

			// Maps each attribute to the class skills whose raw bonus for it is non-zero. A skill
			// with several such modifiers for the same attribute is listed once per modifier.
			_attribToSkillMap.Clear();
			for (int i = 0; i < _classInst.skills.Length; i++)
			{
				SkillInst skill = _classInst.skills[i];
				for (int j = 0; j < skill.attributeModifiers.Length; j++)
				{
					SkillInstAttribute modifiedAttribute = skill.attributeModifiers[j];
					if (modifiedAttribute.rawBonus.value == 0f) continue;
					Attrib attribute = modifiedAttribute.rawBonus.attribute;
					if (!_attribToSkillMap.ContainsKey(attribute))
					{
						_attribToSkillMap.Add(attribute, new List<SkillInst>());
					}
					_attribToSkillMap[attribute].Add(skill);

				}
			}

			// Starts the mystery chest countdown only while chests remain to drop and no
			// Mystery-type chest is already pending.
			MysteryChestsDropData mysteryChestsDropData = PlayerManager.mysteryChestDropData;
			if (mysteryChestsDropData != null && mysteryChestsDropData.chestsRemaining > 0)
			{
				if (!PlayerManager.HasPendingMysteryChestOfType(MysteryChestType.Mystery))
				{
					this.SetMysteryChestTimer();
				}
			}

			UpdateSortOrders();

			UnhighlightTarget();
			ApplyColorOffset(Vector4.zero);
			StopPaletteAnim();
			SpawnInPerkBuddies();
		}

		/// <summary>
		/// Kills and clears both perk companions. After this call the null checks elsewhere treat
		/// them as absent.
		/// </summary>
		public void KillPerkBuddies()
		{
			if (ghostSword != null)
			{
				ghostSword.Kill();
				ghostSword = null;
			}
			if (ghoul != null)
			{
				ghoul.Kill();
				ghoul = null;
			}
		}

		/// <summary>
		/// Always clears existing companions first, so calling this again never stacks them. New
		/// ones spawn only in an area that exists and is neither Fishing nor Minigame, and only if
		/// an equipped piece has the matching perk.
		/// </summary>
		public void SpawnInPerkBuddies()
		{
			KillPerkBuddies();
			if (currentArea != null && currentArea.areaType != MapAreaType.Fishing && currentArea.areaType != MapAreaType.Minigame)
			{
				if (HasPerkId((int)PerkId.Val_She_Goes))
				{
					ghostSword = new GhostSword(this, Game.def.ghostSwordSettings);
				}
				if (HasPerkId((int)PerkId.Ghoulish_Quirk))
				{
					ghoul = new Ghoul(this, Game.def.ghoulSettings, WeaponInst.level);
				}
			}
		}

		/// <summary>
		/// Picks a uniform random delay between the configured min and max reward times.
		/// </summary>
		public void SetMysteryChestTimer()
		{
			MysteryChestRewardValue mysteryChestTimerReward = DefManager.globalPlayerDataFile.mysteryChestRewards.rewardTime;

			float randomRewardTime;
			randomRewardTime = UnityEngine.Random.Range(mysteryChestTimerReward.min, mysteryChestTimerReward.max);
 
			mysteryChestSpawnTimer = randomRewardTime;
		}

		/// <summary>
		/// True if any equipped piece reports the perk. It is false when equippedGear is null or
		/// empty.
		/// </summary>
		public bool HasPerkId(int id)
		{
			bool b = false;
			if (equippedGear != null)
			{
				for (int i = 0; i < equippedGear.Count; i++)
				{
					if (equippedGear[i].HasPerkId(id))
					{
						b = true;
						break;
					}
				}
			}

			return b;
		}

		/// <summary>
		/// Same check, but also returns the level of the first equipped piece with the perk, or -1
		/// when none has it.
		/// </summary>
		public bool HasPerkId(int id, out int level)
		{
			level = -1;
			bool b = false;
			if (equippedGear != null)
			{
				for (int i = 0; i < equippedGear.Count; i++)
				{

					if (equippedGear[i].HasPerkId(id))
					{
						level = equippedGear[i].level;
						b = true;
						break;
					}
				}
			}

			return b;
		}


		/// <summary>
		/// Fills current HP and AP to their maxima and sets both ratios straight to 1 instead of
		/// dividing.
		/// </summary>
		public void ResetHPAndAP()
		{
			attributes.SetBaseValue(Attrib.CurrentHealth, attributes.GetAttributeValue(Attrib.Health));
			attributes.SetBaseValue(Attrib.CurrentAP, attributes.GetAttributeValue(Attrib.AbilityPoints));

			_hpRatio = 1f;
			_apRatio = 1f;
		}

		public void ResetAP()
		{
			attributes.SetBaseValue(Attrib.CurrentAP, attributes.GetAttributeValue(Attrib.AbilityPoints));
			_apRatio = 1f;
		}

		/// <summary>
		/// Rebuilds the super ability for the current class while carrying over its charge. With
		/// fullCharge it is set to float.MaxValue instead.
		/// </summary>
		public void CreateSuperButton(bool fullCharge = false)
		{
			// Workaround for when we want to insta fill the meter when using edit mode to test
			float curCharge = 0f;
			if(superAbility != null)
			{
				curCharge = superAbility.CurrentCharge;
			}

			superAbility = GetSuperAbilityForClass(this._characterClass);
			if(superAbility != null)
			{
				if(fullCharge)
				{
					superAbility.CurrentCharge = float.MaxValue;
				}
				else
				{
					superAbility.CurrentCharge = curCharge;
				}
				// When the charge ratio comes out exactly full, the charge is lowered by one unit.
				// This applies to both the carried-over and the fullCharge paths.
				if(superAbility.ChargeRatio == 1)
				{
					superAbility.CurrentCharge -= 1;
				}
			}
		} 

		/// <summary>
		/// Reuses the BattleTool instance across resets and re-initialises it with the equipped
		/// tool and that tool's mod. A null tool is passed through with a null mod.
		/// </summary>
		public void CreateBattleTool()
		{
			if(battleTool == null)
			{
				battleTool = new BattleTool();
			}
			ToolInst toolInst = _classInst.GetEquippedTool();
			ToolModDef modDef = null;
			if(toolInst != null)
			{
				modDef = DefManager.GetToolModDef<ToolModDef>(toolInst.equippedModDefId);
			}
			battleTool.Init(this, toolInst, modDef);
		}

		// Looks to see if the attribute should be compared against gear, skill, perk, or status effect levels
		public int GetLevelForAttribEffect(Attrib attrib)
		{
			List<int> effectLevels = new List<int>();

			List<GearInstance> gearList = null;
			// Each gear piece that gives the attribute adds one candidate: its modified level
			// times a randomly chosen perk multiplier, or 1 if it has none, floored, raised to at
			// least 1, and then clamped by ClampedPowerLevelVal.
			if (_attribToGearMap.TryGetValue(attrib, out gearList) && gearList.Count > 0)
			{
				for (int i = 0; i < gearList.Count; i++)
				{
					GearInstance gear = gearList[i];
					List<float> gearPerkAttributeModifiers;
					if (!gear.gearPerkAttributeModifiers.TryGetValue(attrib, out gearPerkAttributeModifiers))
					{
						gearPerkAttributeModifiers = new List<float>() { 1f };
					}
					int level =  Mathf.FloorToInt(gear.GetModifiedLevel(_classInst) * gearPerkAttributeModifiers.RandElement());
					effectLevels.Add(ClampedPowerLevelVal(Mathf.Max(1, level)));
				}
			}

			List<SkillInst> skillList = null;
			// Each skill entry adds one candidate level: the player level times
			// skillClassLevelAttributeEffectMultiplier, clamped to 1..MaxLevel. For example, level
			// 20 with multiplier 1.5 gives 30.
			if (_attribToSkillMap.TryGetValue(attrib, out skillList) && skillList.Count > 0)
			{
				for (int i = 0; i < skillList.Count; i++)
				{
					int level = (int)Mathf.Clamp(this.GetLevel() * Game.Def.skillClassLevelAttributeEffectMultiplier, 1, DefManager.MaxLevel);
					effectLevels.Add(level);
				}
			}

			// Active positive status effects add their rounded attribute value as a level whenever
			// it is positive.
			for (int i = 0; i < curPositiveStatEffectTypes.Count; i++)
			{
				StatusEffectType type = curPositiveStatEffectTypes[i];
				List<StatusEffect> effectList = GetStatusEffectsOfType(type);
				for (int j = 0; j < effectList.Count; j++)
				{
					StatusEffect statusEffect = effectList[j];
					float value = statusEffect.GetAttributeValue(attrib);
					if (value > 0)
					{
						effectLevels.Add(Mathf.RoundToInt(value));
					}
				}
			}

			// One candidate is picked at random. A chosen 0 falls through to return 1. With no
			// candidates at all, the level of a random equipped piece is used.
			if (effectLevels.Count > 0)
			{
				int chosenLevel = effectLevels.RandElement();
				if (chosenLevel != 0)
				{
					return chosenLevel;
				}
			}
			else
			{
				return equippedGear.RandElement().level;
			}
			return 1;
		}

		/// <summary>
		/// Rebuilds the attribute set after every gear piece recomputes its own. Current HP and AP
		/// are saved and written back, so a gear change does not refill or empty them. On the first
		/// call there is nothing to preserve and the method returns right after creating the set.
		/// </summary>
		public void RefreshAttributes()
		{

			for (int i = 0; i < equippedGear.Count; i++)
			{
				GearInstance gear = equippedGear[i];
				gear.RefreshAttribs();
			}

			if (attributes == null)
			{
				attributes = GetCurrentPlayerAttributes();
				return;
			}

			float CurrentHealth = attributes.GetAttributeValue(Attrib.CurrentHealth);
			float currentAP = attributes.GetAttributeValue(Attrib.CurrentAP);

			attributes = GetCurrentPlayerAttributes();
			attributes.SetBaseValue(Attrib.CurrentHealth, CurrentHealth);
			attributes.SetBaseValue(Attrib.CurrentAP, currentAP);
		}



		/// <summary>
		/// Fractions of max used by HP and AP displays. For example, 45 current over 90 max gives
		/// 0.5.
		/// </summary>
		public void RefreshRatios()
		{
			_hpRatio = GetAttributeValue(Attrib.CurrentHealth) / GetAttributeValue(Attrib.Health);
			_apRatio = GetAttributeValue(Attrib.CurrentAP) / GetAttributeValue(Attrib.AbilityPoints);
		}

		/// <summary>
		/// Runs when an animation finishes. After an attack swing it resets the anticipation timer
		/// if the player has Anticipation, removes the one-swing Ragnarok and Purifier effects, and
		/// then handles follow-up strikes.
		/// </summary>
		public void OnFinishedAnimation(string animName, string animationKey)
		{
			ClearWeaponColliderInfo();
			if (animName == ANIM_Attack || animName == ANIM_attack_2)
			{
				if (GetAttributeValue(Attrib.Anticipation) > 0f)
				{
					ResetAnticipationTimer();
				}
				if (HasStatusEffect(StatusEffectType.Ragnarok))
				{
					RemoveStatusEffectType(StatusEffectType.Ragnarok);
				}
				if (HasStatusEffect(StatusEffectType.Purifier))
				{
					RemoveStatusEffectType(StatusEffectType.Purifier);
				}
				// A pending double strike uses up its flag on one extra swing. The early return
				// skips the random projectile roll and the return to the run animation.
				if (_isDoubleStriking)
				{
					UseWeapon(true, false, false);
					_isDoubleStriking = false;
					return;
				}
				// Triple strike swings count down one per finished attack, each returning early
				// like the double strike.
				if (_tripleStrikeSwingsLeft > 0)
				{
					UseWeapon(false, false, true);
					_tripleStrikeSwingsLeft--;
					return;
				}
				if (CALNEVEL.Utils.Random.PassesRandomRoll(GetAttributeValue(Attrib.RandomProjectileChanceOnMelee)))
				{
					ShootRandomProjectile();
				}
			}
			// Any other finished animation except run and the two death animations drops back to
			// running.
			if (animName != ANIM_Run && animName != ANIM_death && animName != ANIM_deathLaunch)
			{
				this.PlayAnimation(Player.ANIM_Run);
			}
		}

		/// <summary>
		/// Builds a weight array that lines up with Game.def.randomProjectiles, picks an index by
		/// weight, and fires that entry's projectile at the player's level. A None type fires
		/// nothing.
		/// </summary>
		public void ShootRandomProjectile()
		{
			int[] list = new int[Game.def.randomProjectiles.Count];
			for (int i = 0; i < Game.def.randomProjectiles.Count; i++)
			{
				list[i] = Game.def.randomProjectiles[i].weight;
			}
			int num = CALNEVEL.Utils.Array.Weights(list);
			ProjectileChance randomProjectiles = Game.def.randomProjectiles.ClampedElement(num);
			ProjectileType projectileType = (randomProjectiles != null) ? randomProjectiles.type : ProjectileType.None;
			if (projectileType != ProjectileType.None)
			{
				ProjectileManager.CreateProjectile(projectileType, GetLevel(), transform.position, this);
			}
		}
		public CharacterClass GetCharacterClass()
		{
			return this._characterClass;
		}

		/// <summary>
		/// A custom handler, when set, fully replaces the default move. Otherwise the player moves
		/// one lane lower in LanePosition order, unless already in LeftLane, input is blocked, or
		/// the player is sleeping or stunned.
		/// </summary>
		public bool MoveLeftOneLane()
		{
			bool flag = false;
			if (CustomLaneSwapLeft != null)
			{
				flag = CustomLaneSwapLeft();
			}
			else if (this.currentLane != LanePosition.LeftLane && Game.playerCanUseInput && !this.isSleepingOrStunned)
			{
				LanePosition newLanePos = this.currentLane - 1;
				flag = SwapLane(newLanePos);
			}
			return flag;
		}

		/// <summary>
		/// Mirror of MoveLeftOneLane, moving one lane higher toward RightLane.
		/// </summary>
		public bool MoveRightOneLane()
		{
		
			bool flag = false;
			if (CustomLaneSwapRight != null)
			{
				flag = CustomLaneSwapRight();
			}
			else if (this.currentLane != LanePosition.RightLane && Game.playerCanUseInput && !this.isSleepingOrStunned)
			{
				LanePosition newLanePos = this.currentLane + 1;
				flag = SwapLane(newLanePos);
			}
			return flag;
		}
		/// <summary>
		/// Starts a lane change. It returns false only when an unforced call hits a guard, such as
		/// already switching lanes, the same lane, being dead, on a special node, or swapping
		/// disabled. Past the guards it returns true even if the distance or wall check leaves the
		/// lane unchanged.
		/// </summary>
		public bool SwapLane(LanePosition newLanePos, bool forced = false)
		{
			if (!forced)
			{
				if (this.state == PlayerState.SwitchingLanes ||
					newLanePos == this.currentLane ||
					!this.IsAlive() ||
					this.OnSpecialNode || laneSwappingDisabled)
				{
					return false;
				}
			}

			Audio.PlaySound(SoundFXType.BattleChangeLane);
			Audio.PlaySound(SoundFXType.BattleChangeLaneGrunt);

			//New lane position and curr lane are opposing sides, so we go to the center
			if ((currentLane == LanePosition.RightLane && newLanePos == LanePosition.LeftLane) || (currentLane == LanePosition.LeftLane && newLanePos == LanePosition.RightLane))
			{
				newLanePos = LanePosition.CenterLane;
			}

			float _;
			Vector3 newLaneTargetPos;
			PlayerPositionOnPath(newLanePos, newLanePos, out _, out newLaneTargetPos);

			float distToTargetPos = Vector3.Distance(transform.position, newLaneTargetPos);

			// Check distance we need to travel to swap to a new lane, only work if its within reach of the swap distance
			if (distToTargetPos > Game.Def.minLaneSwapDist
				&& distToTargetPos < Game.Def.maxLaneSwapDist)
			{
				float direction = Mathf.Sign(newLaneTargetPos.x - this.transform.position.x);
				// Any EdgeCollider2D hit within max swap distance in the direction of travel
				// cancels the swap. Other collider types do not block it.
				RaycastHit2D[] allHits = Physics2D.RaycastAll(this.CenterPos, new Vector2(direction, 0.0f), Game.Def.maxLaneSwapDist);
				bool shouldCheckWall = false;
				for (int i = 0; i < allHits.Length; i++)
				{
					RaycastHit2D hit = allHits[i];
					if (hit.collider is EdgeCollider2D)
					{
						shouldCheckWall = true;
						break;
					}
				}

				if (!shouldCheckWall)
				{
					// While an ability is running, the lane-move animation is skipped, but state
					// and target lane are still set.
					if(_currentAbility == null)
					if (this.currentLane < newLanePos)
					{
						this.PlayAnimation(Player.ANIM_move_lanes);
					}
					else
					{
						this.PlayAnimation(Player.ANIM_move_lanes_2);
					}
					this.state = PlayerState.SwitchingLanes;
					this._targetLane = newLanePos;
				}
			}

	
			return true;
		}

		/// <summary>
		/// Runs after a lane change. It deals SwitchLaneAOEDamage, if any, to monsters within twice
		/// the player's collider radius, and then removes one parasite.
		/// </summary>
		private void SwappedLaneComplete()
		{
			
			float damage = GetAttributeValue(Attrib.SwitchLaneAOEDamage);
			if (damage > 0)
			{
				
				Game.DamageMonstersInRadius(transform.position, new DamageData(){amount = damage, attackType = AttackType.Other, damageType = DamageType.Physical, ignoresDefense = false, canBeBlocked = false, canBeDodged = false, isCriticalHit = false, shouldPauseFrame = true, instantKill = false, damageCanBeReturned = false, maximumRadius = this.Player_CircleCollider2D.radius * 2f});
			}

			// Dead or inactive parasites are pruned first, walking backwards so RemoveAt does not
			// skip entries. This way the random pick below always lands on a live one.
			for (int i = parasites.Count - 1; i > -1; i--)
			{
				Parasite parasite = parasites[i];

				if (parasite.dead || !parasite.transform.gameObject.activeInHierarchy)
				{
					parasites.RemoveAt(i);
				}
			}

			// We get rid of 1 random parasite after swapping lanes
			if (parasites.Count > 0)
			{
				Parasite parasite = parasites.RandElement();
				parasite.dead = true;
				parasites.Remove(parasite);
			}
		}

		/// <summary>
		/// Plays the loading dance for the given time, then calls onFinished.
		/// </summary>
		public void PlayForwardCheer(float time, System.Action onFinished = null)
		{
			StartCoroutine(PlayAnimForTimeCR(time, Player.ANIM_loading_dance, onFinished));
		}

		public Coroutine PlayAnimForTime(float time, string animationName, System.Action onFinished = null)
		{
			return StartCoroutine(PlayAnimForTimeCR(time, animationName, onFinished));
		}

		/// <summary>
		/// Counts down with Game.dt and replays the animation whenever something else has replaced
		/// it. Each step waits out any pause, so paused time does not count. onFinished runs once
		/// the time is used up.
		/// </summary>
		IEnumerator PlayAnimForTimeCR(float time, string animationName, System.Action onFinished)
		{
			float timeLeft = time;
			while (timeLeft > 0f)
			{
				timeLeft -= Game.dt;
				if (this.Body_TinyAnimator.CurrentAnimationKey != animationName)
				{
					this.PlayAnimation(animationName);
				}
				yield return new WaitWhile(Game.IsPaused);
			}
			if (onFinished != null)
			{
				onFinished();
			}
			yield break;
		}
		/// <summary>
		/// Cheers only when no super is active and the body is running or idling. In every other
		/// case it returns null.
		/// </summary>
		public TinyAnimationClip PlayCheerAnimation()
		{
			string currentAnimationClip = Body_TinyAnimator.CurrentAnimation;
			if(IsSuperNotActive())
			{
				if (currentAnimationClip == ANIM_Run || currentAnimationClip == ANIM_Idle)
				{
					return this.PlayAnimation(Player.ANIM_cheer);
				}
			}
			return null;
		}

		/// <summary>
		/// While a super is active, regular animations are swapped for their mapped super versions.
		/// Unmapped ones are dropped and return null.
		/// </summary>
		public TinyAnimationClip PlayAnimation(string anim, bool forcePlay = false, float speedMultiplier = 1f)
		{
			if (IsSuperActive())
			{
				if(_regularAnimationToSuperAnimationMap.ContainsKey(anim))
				{
					string superAnimation = _regularAnimationToSuperAnimationMap[anim];
					return PlaySuperAnimation(superAnimation);
				}
				else
				{
					return null;
				}
			}
			return PlayAnimation(_allGear, Body_TinyAnimator, anim, forcePlay, speedMultiplier);
		} 

		/// <summary>
		/// Plays the animation on the body and on every non-empty gear animator. The body's clip is
		/// returned, and gear that cannot play the name is skipped.
		/// </summary>
		public static TinyAnimationClip PlayAnimation(Gear[] allGear, TinyAnimator body , string animation, bool forcePlay = false, float speedMultiplier = 1f, bool ignoreAlt = false)
		{
			body.PlayAnimationName(animation, out TinyAnimationClip clip, forcePlay, speedMultiplier, ignoreAlt: ignoreAlt);

			for (int i = 0; i < allGear.Length; i++)
			{
				Gear gear = allGear[i];
				if (gear.IsEmpty()) continue;
				TinyAnimator gearAnimator = gear.tinyAnimator;
			


				if (!gearAnimator.PlayAnimationName(animation, out TinyAnimationClip clip1, forcePlay, speedMultiplier, ignoreAlt: ignoreAlt))
				{
					continue;
				}

			
			}


			return clip;
		}

		/// <summary>
		/// Plays the animation on the body and on each gear animator that has it, then stops each
		/// one on the given frame so the pose stays frozen.
		/// </summary>
		public static void SetAnimationFrame(Gear[] allGear, TinyAnimator body, string animation, int frame, bool forcePlay = false, float speedMultiplier = 1f)
		{

			body.PlayAnimationName(animation, out TinyAnimationClip clip, forcePlay, speedMultiplier, ignoreAlt: false);
			body.Stop();
			body.SetFrame(frame);

			// Really only for Cheer
			for (int i = 0; i < allGear.Length; i++)
			{
				Gear gear = allGear[i];
				if (gear.IsEmpty()) continue;
				TinyAnimator gearAnimator = gear.tinyAnimator;



				if (!gearAnimator.PlayAnimationName(animation, out TinyAnimationClip playClip, forcePlay, speedMultiplier, ignoreAlt: false))
				{
					continue;
				}

				gearAnimator.Stop();
				gearAnimator.SetFrame(frame);
			}
		}
		/// <summary>
		/// Applies one playback speed to the body, the foreground foot effect and every non-empty
		/// gear animator.
		/// </summary>
		private void SetAnimationSpeed(float speed)
		{
			Body_TinyAnimator.speed = speed;
			FootEffectFG_TinyAnimator.speed = speed;
			for (int i = 0; i < _allGear.Length; i++)
			{
				Gear gear = _allGear[i];
				if (gear.IsEmpty()) continue;
				gear.tinyAnimator.speed = speed;
			}
		}

		/// <summary>
		/// Clears queued animations on the body and on each non-empty gear animator.
		/// </summary>
		private void ClearQueueAnimation()
		{
			Body_TinyAnimator.ClearQueued();
			for (int i = 0; i < this._allGear.Length; i++)
			{
				if (_allGear[i].IsEmpty()) continue;
				_allGear[i].tinyAnimator.ClearQueued();
			}
		}

		/// <summary>
		/// Restores normal acceleration after the boss dies and records a no-damage boss win when
		/// the player took no damage during the fight.
		/// </summary>
		public void OnBossDeath()
		{
			this.currentAcceleration = this.GetAcceleration();
			if (this._notDamagedDuringBoss)
			{
				PlayerStatManager.IncrementStat(PlayerStat.DefeatBossWithoutTakingDamage, 1);
			}
		}

		/// <summary>
		/// Returns the total slowdown from nearby live monsters. The shared tick timer counts down
		/// by dt, and each time it expires every in-range monster's slow grows by one step.
		/// </summary>
		public float GetMonsterModifier(float dt)
		{
			bool shouldTick = false;

			currentMonsterSlowTick -= dt;
			if (currentMonsterSlowTick <= 0f)
			{
				currentMonsterSlowTick = Game.def.monsterSlowdownTick;
				shouldTick = true;
			}

			float amount = 0f;
			var pos = this.CenterPos;
			var radius = this.Radius;
			var activeMonsterList = ActorFactory.activeMonsterList;
			for (int i = 0; i < activeMonsterList.Count; i++)
			{
				Monster monster = activeMonsterList[i];
				if (!monster.IsAlive()) continue;

				float dist = Vector2.Distance(monster.Position, pos);
				float distCheck = monster.monsterDef.slowdownRadius + radius;

				bool inSlowRange = dist < distCheck;
				if (inSlowRange)
				{
					// When a monster first comes in range, its tick and max slow are set from its
					// def and scaled by the monster-minus-player level difference. Its current
					// slow starts at the unscaled tick amount. For example, tick 0.1, max 0.3 and
					// both multipliers 0.5 give a tick of 0.15 and a max of 0.45, and the ticks
					// then run 0.1 → 0.25 → 0.40 → 0.45.
					if (monster.applyingPlayerSlow == false)
					{
						monster.applyingPlayerSlow = true;
						monster.currentNormalSlow = monster.currentTickSlow = monster.monsterDef.slowdownTickAmount;
						monster.currentMaxSlow = monster.monsterDef.playerSlowdownAmount;


						int levelDif = monster.level - this.GetLevel();
						float tickMultiplier = DefManager.GetMonsterSlowdownTickMultiplier(levelDif);
						float maxSlowMultiplier = DefManager.GetMonsterSlowdownMultiplier(levelDif);

						monster.currentTickSlow *= 1 + tickMultiplier;
						monster.currentMaxSlow *= 1 + maxSlowMultiplier;

					}

					if (shouldTick)
					{
						monster.currentNormalSlow = Mathf.Min(monster.currentMaxSlow, monster.currentNormalSlow + monster.currentTickSlow);
					}


					amount += monster.currentNormalSlow;
				}
				else
				{
					if (monster.applyingPlayerSlow == true)
					{
						monster.engageMentZoneActive = true;
					}

					monster.applyingPlayerSlow = false;
				}

				if (monster.engageMentZoneActive)
				{
					if (dist < 3f)
					{
						amount += monster.currentEngagementSlow;
					}
				}
			}

			return amount;
		}
	}
}
