namespace CALNEVEL {
	using System.Collections.Generic;
	using UnityEngine;
	using PRIDALIN;
	
	// This monobehaviour handles movement input, attacking, and has things like current level,
	// equipment, stats, and previous moves performed, and other such useful things.
	public partial class Player : Actor
	{
		private void OnDisable()
		{
			if (ghostSword!=null)
			{
				ghostSword.PlayDeath();
			}
			if (ghoul!=null)
			{
				ghoul.PlayDeath();
			}
		}

		public void PlayHighlight(TinySprite.HighlightArgs args)
		{
			tinySpriteBody.Highlight(args);
			tinySpriteArmor.Highlight(args);
			tinySpriteHelmet.Highlight(args);
			tinySpriteWeapon.Highlight(args);
		}
		
		public void SetShadowLocalY(float localY)
		{
			Vector3 position = Shadow_T.localPosition;
			position.y = localY;
			Shadow_T.localPosition = position;

			Game.displayPlayer.Shadow_SpriteRenderer.transform.localPosition = position;
		}
		
		public void ShowShadow(bool active)
		{
			Shadow_T.gameObject.SetActiveIfNot(active);
		}

		public void Init(CharacterClassInst classInst)
		{
			_lastMoveSpeed = 0f;
			SetClassInst(classInst);
		}

		public CharacterClassInst ClassInst
		{
			get { return _classInst; }
		}

		public void SetClassInst(CharacterClassInst classInst)
		{
			_classInst = classInst;
			if (superAbility != null)
			{
				superAbility.CurrentCharge = 0;
			}
			RefreshVisual();
		}
		
		// Returns supplied level as long as it falls within the parameters defined by
		// Powerlevel effects.
		public int GetLevel()
		{
			return ClampedPowerLevelVal(_classInst.level);
		}
		
		public bool CanGainXP()
		{
			return state != PlayerState.Dead && state != PlayerState.DeadWait && state != PlayerState.Dying;
		}
		
		// Returns supplied level as long as it falls within the parameters defined by
		// Powerlevel effects.
		public int ClampedPowerLevelVal(int inValue)
		{
			if (HasStatusEffect(StatusEffectType.PowerLevel))
			{
				int coronationLevel = GetFirstStatusEffectOfType(StatusEffectType.PowerLevel).level;
				if (inValue > coronationLevel)
				{
					inValue = coronationLevel;
				}
			}
			return inValue;
		}

		public void RefreshVisual()
		{
			Body_PaletteRenderer.variation = playerVisual.skinColorId;
			Body_PaletteRenderer.ApplyAllMaterialProperties();
			
			RefreshEquipment();
		}
		
		public void CausedInput()
		{
			if (Game.autoModeEnabled)
			{
				if (onPlayerInput != null)
				{
					onPlayerInput();
				}
			}
		}
		
		public bool IsUnarmed
		{
			get
			{
				return WeaponInst == null || WeaponInst.gearDefId == 229;
			}
		}

		//Convenience functions to make the code read more "naturally" and because it's easier to type... wow what a life I lead
		public GearInstance WeaponInst
		{
			get { return _classInst.GetWeapon(); }
		}
		public GearInstance ArmorInst
		{
			get { return _classInst.GetArmor(); }
		}
		public GearInstance HelmetInst
		{
			get { return _classInst.GetHelmet(); }
		}
		public int SoulStacks
		{
			get 
			{
				return Game.player.GetStatusEffectsOfType(StatusEffectType.Souls).Count;	
			}
		}
		public int HarvesterStacks
		{
			get 
			{
				return Game.player.GetStatusEffectsOfType(StatusEffectType.Harvester).Count;	
			}
		}

		public void RefreshEquipment()
		{
			UpdateEquipment(playerVisual, Armor_GearArmor, Helmet_GearHelmet, Weapon_GearWeapon);

			if (!string.IsNullOrEmpty(Body_TinyAnimator.CurrentAnimation))
			{
				this.PlayAnimation(Body_TinyAnimator.CurrentAnimation);
			}

			GearInstance weaponInst = WeaponInst;
			GearDef weapon = (weaponInst != null) ? weaponInst.GearDef : null;
			GlobalGearValues values = DefManager.GetGlobalGearValues();
			_weaponColliderData = values.GetWeaponColliderData(weapon.subtype);

			RefreshAttributes();
			RefreshRatios();
		}
		
		public static void SetGearArray(Player player, GearArmor armor, GearHelmet helmet, GearWeapon weapon, out Gear[] gears)
		{
			gears = new Gear[] {armor, helmet, weapon};
			for (int i = 0; i < gears.Length; i++)
			{
				Gear gear = gears[i];
				gear.Player = player;
			}
		}
		
		private BattleSuperAbility GetSuperAbilityForClass(CharacterClass characterClass)
		{
			if (GetAttributeValue(Attrib.UnlockedSuper) == 0)
			{
				return null;
			}
			switch (characterClass)
			{
				case CharacterClass.Adventurer:
					return new AdventurerSuperAbility(this);
				case CharacterClass.Warrior:
					return new WarriorSuperAbility(this);
				case CharacterClass.Rogue:
					return new RogueSuperAbility(this);
				case CharacterClass.Mage:
					return new MageSuperAbility(this);
			}
			return null;
		}

		public void ShowRegularCharacter(bool show)
		{
			Body_T.gameObject.SetActive(show);
			for (int i = 0; i < _allGear.Length; i++)
			{
				Gear gear = _allGear[i];	
				if (gear != null)
				{
					gear.gameObject.SetActive(show);
				}
			}
			Super_T.gameObject.SetActive(!show);

			if (show)
			{
				StopPaletteAnim();
			}
		}
		
		public TinyAnimationClip PlaySuperAnimation(string superAnimationName, float speedMultiplier = 1f)
		{
			bool attack = superAnimationName == "ANIM_ATTACK" || superAnimationName == "ANIM_ATTACK_2";
			if (attack)
			{
				weaponSwingId++;
			}
			
			TinyAnimationClip animationPlaying = null;
			Super_TinyAnimator.PlayAnimationName(superAnimationName, out animationPlaying, false, speedMultiplier);

			return animationPlaying;
		}
		
		private void OnSuperAnimationFinished(string animName, string animationKey)
		{
			if (animationKey != "ANIM_RUN")
			{
				PlaySuperAnimation("ANIM_RUN");
			}
			
			if (animationKey == "ANIM_ATTACK" || animationKey == "ANIM_ATTACK_2")
			{
				ClearWeaponColliderInfo();
			}
		}
	
		public void AddOrbitingArmor(OrbitingArmorType armorType, int level, GenEffectType genEffectType, float totalHPArmor, int totalArmorCount, bool fromWeaponSpecial = false,
			int revolutions = -1, float startRadius = 0.25f, float finalRadius = 1f)
		{
			switch (armorType)
			{
				case OrbitingArmorType.FrostArmor:
					InitOrbitArmor(ref frostArmor, armorType, level, genEffectType, totalHPArmor, totalArmorCount, fromWeaponSpecial, revolutions, startRadius, finalRadius);
					break;
				case OrbitingArmorType.RadianceArmor:
					InitOrbitArmor(ref radianceArmor, armorType, level, genEffectType, totalHPArmor, totalArmorCount, fromWeaponSpecial, revolutions, startRadius, finalRadius);
					break;
				case OrbitingArmorType.BladeArmor:
					if (bladeArmor != null)
					{
						bladeArmor.Cleanup();
						bladeArmor = null;
					}
					InitOrbitArmor(ref bladeArmor, armorType, level, genEffectType, totalHPArmor, totalArmorCount, 
						fromWeaponSpecial, revolutions, startRadius, finalRadius);
					break;
				case OrbitingArmorType.FireArmor:
					if (flameArmor != null)
					{
						flameArmor.Cleanup();
						flameArmor = null;
					}
					InitOrbitArmor(ref flameArmor, armorType, level, genEffectType, totalHPArmor, totalArmorCount, fromWeaponSpecial, revolutions, startRadius, finalRadius);
					break;
			}
		}

		void InitOrbitArmor(ref OrbitingArmor armor, OrbitingArmorType armorType, int level, GenEffectType genEffectType, float totalHPArmor, 
			int totalArmorCount, bool fromWeaponSpecial, int revolutions = - 1, float startRadius = 0.25f, float finalRadius = 1f)
		{
			if (armor == null)
			{
				armor = new OrbitingArmor(this, level, fromWeaponSpecial);
			}
			armor.Init(armorType, genEffectType, totalHPArmor, totalArmorCount, revolutions, startRadius, finalRadius, level, fromWeaponSpecial);
		}

	    public void ActivateSuper()
	    {
	        if (superAbility != null)
	        {
	            specialAttack.ResetSpecial();
	            superAbility.Activate();
	        }
	    }

		public string GetSuperIconName()
		{
			if (superAbility != null)
			{
				return superAbility.GetIconName();
			}
			return string.Empty;
		}
		
		public float GetSuperChargePercent()
		{
			if (superAbility != null)
			{
				return superAbility.GetChargePercent();
			}
			return 0f;
		}

	    public bool CanUseSuper()
	    {
	    	if (superAbility != null)
	    	{
	    		return superAbility.CanUse();
	    	}
	    	return false;
	    }

	    public void ModSuper(float amount)
	    {
	        if (superAbility != null)
	        {
	            superAbility.ModifySuper(amount);
	        }
	    }

		public void SetButtonForSuper(CmpHudButton button)
		{
			if (superAbility != null)
			{
				superAbility.SetHudButton(button);	
			}
		}
		
		protected void OnAnimationEnterFrame(TinyAnimationClip clip, TinyAnimationFrame frame, int frameIndex)
		{
			string key = frame.enterData.stringValue;
			if (string.IsNullOrEmpty(key) == false)
			{
				SendMessage(key, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		protected void OnAnimationExitFrame(TinyAnimationClip clip, TinyAnimationFrame frame, int frameIndex)
		{
			string key = frame.exitData.stringValue;
			if (string.IsNullOrEmpty(key) == false)
			{
				SendMessage(key, SendMessageOptions.DontRequireReceiver);
			}
		}

		private void SetDefaultAttributeValues(Attributes attributes)
		{
			attributes.SetBaseValue(Attrib.CriticalDamage, DEFAULT_CRITICAL_DAMAGE);
			
			SuperAbilityDefs defs = Game.Def.superAbilityDefs;
			attributes.SetBaseValue(Attrib.SuperChargeRate, defs.chargeRate);
			attributes.SetBaseValue(Attrib.SuperDepleateRate, defs.depleteRate);
		}
		
		// works for the local player and Ghost Players similarly
		// constructs the player's current Attributes from the PlayerManager single instance data
        public Attributes GetCurrentPlayerAttributes()
		{
			Attributes ret = new Attributes();
			
			SetDefaultAttributeValues(ret);

			if (PlayerManager.IsInGuild() && Game.player == this)
			{
				PlayerManager.GuildData.AddGuildPowerups(ret);
			}
			PlayerManager.AddBlessings(ret);

			_classInst.ApplyClassAttributes(ret, GetLevel());

			GearInstance weaponInst = null;
			List<EquipSlot> slots = _classInst.GetGearSlots();
			equippedGear.Clear();
			
	        for ( int i = 0 ; i < slots.Count ; i++ )
	        {
		        EquipSlot slot = slots[i];
				long itemId = _classInst.GetInstanceIdForSlot(slot.slotType, slot.slotIndex);
				if (itemId != -1)
				{
					GearInstance foundGear = PlayerManager.GetGearById(itemId);
					if (foundGear != null)
					{
						foundGear.ApplyAttributes(ret);
						equippedGear.Add(foundGear);
						if (slot.slotType == EquipSlotType.Weapon)
						{
							weaponInst = foundGear;
						}
					}
				}
				else if (slot.slotType == EquipSlotType.Weapon && itemId == -1)
				{
					GearInstance unarmedInst = PlayerManager.GetUnarmedGearInst();
					equippedGear.Add(unarmedInst);
					unarmedInst.ApplyAttributes(ret);
					weaponInst = unarmedInst;
				}
			}

			_classInst.ApplyGearSetAttributeModifiers(ret, equippedGear);
			_classInst.ApplySkillAttributeModifiers(ret);
			_classInst.ApplyPerkAttributeModifiers(ret);
			SetAttackAndDpsValues(ret, weaponInst);

			// Setting the status effect attributes
			for (int i = 0; i < 116; i++)
			{
				StatusEffectType statusEffectType = (StatusEffectType)i;
				if (HasStatusEffect(statusEffectType))
				{
					List<StatusEffect> statusEffects = GetStatusEffectsOfType(statusEffectType);
					for (int j = 0; j < statusEffects.Count; j++)
					{
						StatusEffect currentStatusEffect = statusEffects[j];
						currentStatusEffect.AddAttributeModifiersToTarget();
					}
				}
			}

			return ret;
		}

		// constructs what the player's attributes would be if the provided gear instance was equipped to the correct slot
		// being replaced
		public Attributes GetPlayerAttributesWithOtherGear(GearInstance substitute)
		{
			Attributes ret = new Attributes();

			SetDefaultAttributeValues(ret);
			
			if (PlayerManager.IsInGuild() && Game.player == this)
			{
				PlayerManager.GuildData.AddGuildPowerups(ret);
			}
			PlayerManager.AddBlessings(ret);
			
			_classInst.ApplyClassAttributes(ret, GetLevel());
			
			EquipSlotType substituteSlotType = substitute.GetEquipSlotType();
			int slotIndex = 0;
			
			// substitutions for accessories are equipped in the first available index
			// if we have the same accessory equipped in either slot we prioritize that slot
			// in order to avoid unecessary and undesired swapping with the first slot
			if (substitute.IsAccessory)
			{
				bool sameInstance = false;
				for (int i = 0; i < 2; i++)
				{
					long foundGearId = _classInst.GetInstanceIdForSlot(EquipSlotType.Accessory, i);
					if (foundGearId == substitute.id)
					{
						slotIndex = i;
						sameInstance = true;
						break;
					}
				}
				// equipping a different instance so find the empty accessory slot
				if (!sameInstance)
				{
					for (int i = 0; i < 2; i++)
					{
						long foundGearId = _classInst.GetInstanceIdForSlot(EquipSlotType.Accessory, i);
						if (foundGearId == -1)
						{
							slotIndex = i;
							break;
						}
					}					
				}
			}

			GearInstance weaponInst = null;
			List<EquipSlot> slots = _classInst.GetGearSlots();
			List<GearInstance> equipGear = new List<GearInstance>();
	        for ( int i = 0 ; i < slots.Count ; i++ )
	        {
		        EquipSlot slot = slots[i];
				long itemId = _classInst.GetInstanceIdForSlot(slot.slotType, slot.slotIndex);
				if ( itemId != -1 )
				{
					if (slot.slotType == substituteSlotType && slot.slotIndex == slotIndex)
					{
						substitute.ApplyAttributes(ret);
						equipGear.Add(substitute);
						if (substituteSlotType == EquipSlotType.Weapon)
						{
							weaponInst = substitute;
						}
							
					}
					else
					{
						GearInstance foundGear = PlayerManager.GetGearById(itemId);
						if (foundGear != null)
						{
							foundGear.ApplyAttributes(ret);
							equipGear.Add(foundGear);
							if (slot.slotType == EquipSlotType.Weapon)
							{
								weaponInst = foundGear;
							}
						}
					}
				}
				else if (slot.slotType == substituteSlotType && slot.slotIndex == slotIndex)
				{
					substitute.ApplyAttributes(ret);
					equipGear.Add(substitute);
					if (substituteSlotType == EquipSlotType.Weapon)
					{
						weaponInst = substitute;
					}
				}
			}
			
			_classInst.ApplyGearSetAttributeModifiers(ret, equipGear);
			_classInst.ApplySkillAttributeModifiers(ret);
			_classInst.ApplyPerkAttributeModifiers(ret);

			ret.SetBaseValue(Attrib.CurrentHealth, ret.GetAttributeValue(Attrib.Health));
			ret.SetBaseValue(Attrib.CurrentAP, ret.GetAttributeValue(Attrib.AbilityPoints));

			SetAttackAndDpsValues(ret, weaponInst);
			
			return ret;
		}

		private void SetAttackAndDpsValues(Attributes ret, GearInstance weaponInst)
		{
			if (weaponInst == null)
			{
				weaponInst = PlayerManager.GetUnarmedGearInst();
			}
			
			float gearDmg = GetDamage(ret, weaponInst, this);
			ret.SetBaseValue(Attrib.Damage, gearDmg);
			float attackTime = GetAttackTime(ret, weaponInst);
			float dps = gearDmg / attackTime;
			ret.SetBaseValue(Attrib.DPS, dps);
		}

		private static float GetAttackTime(Attributes ret, GearInstance weaponInst)
		{
			WeaponBaseStats weaponStats = DefManager.GetGlobalGearValues().GetWeaponSubtypeStats(weaponInst.GearDef.subtype);
			
			float baseAttackTime = weaponStats.attackRate;
			
			float percentDecrease = ret.GetAttributeValue(Attrib.AttackTimeDecrease);

			float playerDex = Mathf.Min(ret.GetAttributeValue(Attrib.Dexterity), Game.Def.dexMaxAttributeAmount);
			float dexExtra = playerDex * Game.Def.dexAttackSpeedFactor;
			percentDecrease += dexExtra;
			percentDecrease *= Game.player.isCriticalHealth? 1 + ret.GetAttributeValue( Attrib.PPNotDeadYetATKSpeedIncrease )/100: 1;

			float attackTime = Mathf.Max(baseAttackTime * (1f - percentDecrease / 100f), DefManager.GetMinimumAttackTime());
			return attackTime;
		}

		public static void UpdateEquipment(PlayerDisplayData displayData, GearArmor gearArmor, GearHelmet gearHelmet, GearWeapon gearWeapon)
		{
			GearDef armorDef = DefManager.GetGearDef(displayData.armorDefId);
			GearDef helmetDef = DefManager.GetGearDef(displayData.helmetDefId);
			GearDef weaponDef = DefManager.GetGearDef(displayData.weaponDefId);

			// Use the Weapon info to update the equips
			if ( weaponDef != null )
			{
				EquipWeapon(gearWeapon, weaponDef);	
			}
			else
			{
				GearDef fistWeapon = DefManager.GetGearDef(229);
				EquipWeapon(gearWeapon, fistWeapon);
				weaponDef = fistWeapon;
			}

            if ( armorDef != null )
            {
                EquipArmor(gearArmor, armorDef);
            }
            else
            {
                RemoveArmor(gearArmor);
            }

			if ( helmetDef != null && !Game.gameSettings.hideHelmet )
			{
                EquipHelmet(gearHelmet, helmetDef);
				gearHelmet.SetVariation(0);	 // helmets don't have variation, the player variation works here
			}
			else
			{
				GearDef hairDef = DefManager.GetGearDef(displayData.hairStyleId);
				EquipHelmet(gearHelmet, hairDef);
				gearHelmet.SetVariation(displayData.hairColorId);	// hair has the variation
			}
		}

        public void OnDeathEnded()
        {
			state = PlayerState.DeadWait;
			Game.CreateGenEffect(transform.position, GenEffectType.PlayerDeathDust);
			SetShadowLocalY(SHADOW_DEATH_LOCAL_Y);
			if (OnDeath != null)
			{
				OnDeath();
			}
        }

		public override void Tick(float dt)
		{
			// Sets the current max speed based on what is currently equipped
			maxPlayerSpeed = GetAttributeValue(Attrib.Speed);

			// Even though Sleeping and Stunned players aren't "alive" we still want to be able to see their healthbar and status icons.
			// So mark whether or not they're sleeping or stunned here
			isSleeping = HasStatusEffect(StatusEffectType.Sleep);
			isStunned = HasStatusEffect(StatusEffectType.Stun);
			isSleepingOrStunned = isSleeping || isStunned;

			if (PlayerManager.CheckBlessingExpired())
			{
				// Update player's attributes if a blessing has expired
				RefreshAttributes();
			}

			// Run our base actor tick
			base.Tick(dt);

			withinBossRangeBoss = Game.currentBoss != null && InBossRange();
			
			switch (state)
			{
				case PlayerState.Alive:
				case PlayerState.SwitchingLanes:
				case PlayerState.Block:
					// When auto mode is enabled, some processing is done when the player isn't moving during this tick (forward movement, pathing)
					if (Game.autoModeEnabled)
					{
						Game.autoMode.Tick(dt);
					}

					// Tick down the cooldowns of the player's equipped items.
					CharacterClassInst currentCharacterClass = PlayerManager.CurrentClassInst;
					for ( int i = 0 ; i < Game.instance.currentGear.Count ; i++ )
					{
						GearInstance g = Game.instance.currentGear[i];
						if (g.IsEquipped(currentCharacterClass))
						{
							for ( int j = 0; j < g.perkDefs.Count; j++)
							{
								GearPerkDef perki = g.perkDefs[j];
								perki.DecrementTimer(dt);
								perki.HandleTimedExecution(g);
							}
						}
					}

					if (withinBossRangeBoss)
					{
						if (!Game.currentBoss.playerSeen)
						{
							encounteredAndFacingBoss = true;
							if (OnBossArrival != null)
							{
								OnBossArrival();
								Game.currentBoss.OnBossDeath += OnBossDeath;
								_notDamagedDuringBoss = true;	
							}
							Game.currentBoss.playerSeen = true;	
						}

						// Clear the path to anchor player during a boss introduction,
						// set accel & velocity to 0, don't modify final velocity to preserve animation direction
						walkVelocity = 0f;
						currentAcceleration = 0f;
					}

					// Figure out what tiles we're on for the level backgrounds, obstacles, and battle items
					UpdateCurrentTiles();
				
					// See how close we are to our path, and move along it
					WalkOnPath(dt);

					// See if we're AOE countering, or Dodging
					UpdateBlockTimers(dt);
				
					if (!IsAlive())
					{
						CleanupSuperAbility();
						
						if (this == Game.player && GetCurrentAP() <= 0)
						{	
							PlayerStatManager.IncrementStat(PlayerStat.NoApAfterKoOrDungeonCompletion, 1);
						}

						OnNobleCrownRemoved();
						OnDarkVigilRemoved();
						
						RefreshRatios();
						specialAttack.ResetSpecial();
						specialAttack.stoppedSpecial = true;

						ClearQueueAnimation();
						if (Game.player.InOutpost)
						{
							ScreenHUD.instance.HideOutpostUICR();
						}
						if (Game.inTutorial)
						{
							state = PlayerState.TutorialDying;
							this.PlayAnimation(ANIM_Idle);
							Game.StartCR(Game.ShowTutorialDeathSequenceCR());
						}
						else
						{
							state = PlayerState.Dying;
							Game.StartGameOverTransition();
							this.PlayAnimation(ANIM_death);
							Audio.PlayMusic(MusicType.Revive, true, Game.def.audioData.potentialReviveCrossFadeDuration);	
							MetricManager.SubmitDeath(onSection.currentNode);
						}
					}
					else
					{
						if (_lastMoveSpeed > 0f && finalVelocity <= 0f && _currentAbility == null)
						{
							this.PlayAnimation(currentIdleAnimName, false);
						}
						_lastMoveSpeed = finalVelocity;
					}
				
					// Update our internal timers (regen)
					TickTimers(dt);

					// If the player's weapon has colliders for this animation keep up to date with that
					if (_weaponColliderFrames != null)
					{
						int frameIndex = Weapon_GearWeapon.tinyAnimator.FrameIndex;
						if (IsSuperActive())
						{
							frameIndex = Super_TinyAnimator.FrameIndex;
						}
						
						if (_currentWeaponFrame != frameIndex)
						{
							if (_weaponColliderFrames != null)
							{
								if (_weaponColliderFrames.Length > 0)
								{
									_currentWeaponFrame = frameIndex;
									WeaponColliderFrame colliderFrame = _weaponColliderFrames[Mathf.Clamp(_currentWeaponFrame, 0, _weaponColliderFrames.Length-1)];
									SetColliderFromFrame(colliderFrame);
									if (colliderFrame.enabled)
									{
										// Check monsters - It's possible that monsters can walk into the collider before
										// our player stops playing the attack animation. The monster will be blinking when
										// they do, but we also have to check if the player's weapon hits a blinking monster
										// We set the material attributes of the monsters when they stop blinking so we know
										// they were going to stop blinking next frame.
										TT_ListExtension.RunFuncOnAll(Game.ActiveMonsters, (monster) => {
											if (monster.IsAlive() && monster.hitCircles.HitWithPlayerWeapon())
											{
												WeaponHitMonster(monster);
											}
										});
										
										// check for monsters with the hitcircles enabled
										int num = Physics2D.BoxCastNonAlloc(_weaponBoxCollider.bounds.center, _weaponBoxCollider.bounds.size,  
											colliderFrame.angle, Vector2.zero, Game.genericCollisionHits, 1000f, Game.MonsterCollisionMask);
										for (int i = 0; i < num; i++)
										{
											RaycastHit2D hit = Game.genericCollisionHits[i];
											if (hit.collider != null && hit.collider.CompareTag("enemy") && hit.collider.gameObject != null)
											{
												int instanceId = hit.collider.gameObject.GetInstanceID();
												Monster monster = ActorFactory.GetMonsterByInstanceID(instanceId);
												WeaponHitMonster(monster);
											}
										}
									}
								}
							}
						}
					}
					
					if (ghostSword != null)
					{
						ghostSword.Tick(dt);
					}
					if (ghoul != null)
					{
						ghoul.Tick(dt);
					}
					Game.player.GetPlayerLanePositions(out leftWorldPos, out centerWorldPos, out rightWorldPos);
					break;

				case PlayerState.Dying:
					// Deceleration Movement
					currentAcceleration = -4f;
					float dummyRatioTarget;
					MovePlayer(dt, out dummyRatioTarget, out finalVelocity);
					break;

				case PlayerState.DeadWait:
					_deathWaitTime += dt;
					if (_deathWaitTime >= 1f)
					{
						state = PlayerState.Dead;	
					}
					break;
					
				case PlayerState.Dead:
					break;
					
				case PlayerState.TutorialDying:
					// Deceleration Movement
					currentAcceleration = -4f;
					float _dummyRatioTarget;
					MovePlayer(dt, out _dummyRatioTarget, out finalVelocity);
					break;

				case PlayerState.RidingMinecart:
					UpdateCurrentTiles();
					UpdateSortOrders();
					UpdateJumpHeight();
					UpdateShaderValues(dt);
					return;
			}

			// during a boss intro the minecart visuals can call this
			UpdateSortOrders();
			UpdateShaderValues(dt);
			
			UpdateAbilities(dt);

			TickBattleItems(dt);
			if ( superAbility != null )
			{
				superAbility.Tick(dt);
			}

			//More jump code
			if (airborne)
			{
				currentJumpAirTime += dt;
				float ratio = Mathf.Clamp01(currentJumpAirTime / currentJumpAirTimeMax);
				float remappedRatio = Game.def.jumpingAnimationCurvePlayer.Evaluate(ratio);
				float height = (remappedRatio * currentJumpHeightMax);
				jumpHeight = height;
				if (currentJumpAirTime >= currentJumpAirTimeMax)
				{
					jumpHeight = 0f;
					airborne = false;
				}
				UpdateJumpHeight();
			}

			// Tick Battle Tool
			battleTool.Tick(dt);
			specialAttack.Tick(dt);
		}
		
		public void CleanupSuperAbility()
		{
			// Start the death sequence even when we're charging a super, but let the super ability overwrite
			// the player's burning / frozen shader values so it doesn't look cool during the death.
			if (IsSuperActive() || IsSuperInIntroState())
			{
				superAbility.SuperDeactivated();
			}
		}
		
		private void UpdateShaderValues(float dt)
		{
			// If the player was flashing, set the player color to none after the flash duration.
			if (Game.DecrementTimer(ref _flashTimer, dt))
			{
				ApplyColorOffset(Vector4.zero);
			}
			
			if (_showTargetHighlight)
			{
				_targetTimer += dt;
				float ratio = Mathf.Abs(Mathf.Sin(_targetTimer * 3f));
				
				ApplyTargetValue(ratio);
			}
			
			tinySpriteBody.Apply();
			tinySpriteArmor.Apply();
			tinySpriteHelmet.Apply();
			tinySpriteWeapon.Apply();
		}
		
		private void WeaponHitMonster(Monster monster)
		{
			// extra check to make sure we're not hitting a dead monster. Can happen in special cases like PoE Shores with 2 hit kill monsters
			if (!monster.IsAlive())
				return;
			
			// check to see if we've already hit this monster with this swing
			// this is needed because we sometime have multiple frames with a weapon collider turned on
			if (_hitMonsters.ContainsKey(monster.instanceId))
				return;
			
			bool attackSucceeded = false;
			if (_weaponCollisionCallback != null)
			{
				attackSucceeded = _weaponCollisionCallback(monster);
			}
			
			if (attackSucceeded)
			{
				_hitMonsters.Add(monster.instanceId, monster);

				if (_isNormalAttack)
				{
					if (GetAttributeValue(Attrib.CompoundEffect) > 0)
					{
						StatusEffect compound = new StatusEffect(StatusEffectType.Amplify, this, GetLevel(), false);
						monster.AddStatusEffect(compound);
					}
				}
			}
		}
		
		void UpdateJumpHeight()
		{
			Body_T.SetLocalY(jumpHeight);
			Armor_T.SetLocalY(jumpHeight);
			Helmet_T.SetLocalY(jumpHeight);
		}
		
		private void UpdateSortOrders()
		{
			if (Body_PaletteRenderer != null)
			{
				if (state == PlayerState.Dead || state == PlayerState.DeadWait)
				{
					playerSortOrder = Game.GetSortOrderDepending(transform);
					Weapon_SpriteRenderer.sortingOrder = playerSortOrder + -2 + DEAD_ORDER_OFFSET;		
					Body_SpriteRenderer.sortingOrder = playerSortOrder + 1 + DEAD_ORDER_OFFSET;
					Armor_SpriteRenderer.sortingOrder = playerSortOrder + 2 + DEAD_ORDER_OFFSET;
					Helmet_SpriteRenderer.sortingOrder = playerSortOrder + 3 + DEAD_ORDER_OFFSET;
					Super_SpriteRenderer.sortingOrder = playerSortOrder + 1 + DEAD_ORDER_OFFSET;		
				}
				else
				{
					playerSortOrder = Game.GetSortOrderDepending(transform);
					Weapon_SpriteRenderer.sortingOrder = playerSortOrder + -2;
					Body_SpriteRenderer.sortingOrder = playerSortOrder + 1;
					Armor_SpriteRenderer.sortingOrder = playerSortOrder + 2;
					Helmet_SpriteRenderer.sortingOrder = playerSortOrder + 3;
					Super_SpriteRenderer.sortingOrder = playerSortOrder + 1;
				}
			}
		}

		private void UpdateCurrentTiles()
		{
			// If something broke (in the editor) with loading levels, do this check
			if (onSection != null && onSection.transform != null)
			{
				// Get tiles below us
				bool playerHadAceilingTile = (currentCeilingTile != null);
				Rect previousFloorTileUVs = currentObjectTile != null ? currentObjectTile.uv : new Rect();
				onSection.GetTilesFromWorldPos(transform.position.Vec2(), out currentGroundTile, out currentObjectTile, out currentCeilingTile, out currentOverTile);
				if (currentGroundTile != null)
				{
					if (previousFloorTileUVs != currentGroundTile.uv)
					{
						MapSection.GetStatusEffectFromTile(currentObjectTile, this);
					}
				}
				
				// we want to be able to have a special animation and effects for each super
				// so if a super is active we keep it at default (forcefully in STYLED SHADER)
				// until the super is complete 
				if (superAbility == null || superAbility.IsNotActive())
				{
					// Check to see if our current Foot effect needs changing
					MapSection.SetCurrentFootEffectFromTile(currentGroundTile, this);
					
					if (FootEffectFG_T.gameObject.activeSelf)
					{
						if (footStepEffect != null && footStepEffect.idle != null && footStepEffect.running != null)
						{
							if (finalVelocity > 0f)
							{
								// Running
								string animationKey = footStepEffect.running.Name;
								if (FootEffectFG_TinyAnimator.CurrentAnimationKey != animationKey)
								{
									FootEffectFG_TinyAnimator.PlayAnimationName(footStepEffect.running.Name, false);
								}
							}
							else
							{
								// Standing/Idle
								FootEffectFG_TinyAnimator.PlayAnimationName(footStepEffect.idle.Name, false);
							}
						}
					}	
				}
				else
				{
					// when supering turn off the foot trail
					FootEffectFG_T.gameObject.SetActiveIfNot(false);
				}
				
				// Showing and hiding ceiling
				if (playerHadAceilingTile)
				{
					// if we're leaving a ceiling tile
					if (currentCeilingTile == null)
					{
						onSection.FadeCeiling(true);
					}
				}
				else
				{
					// If we're entering a ceiling tile
					if (currentCeilingTile != null)
					{
						onSection.FadeCeiling(false);
					}	
				}
			}
		}
		
		private void TickTimers(float dt)
		{
			// Remove the current Pyromaniac ability after a few seconds
			if (Game.DecrementTimer(ref _mindSurgeSkillTimer, dt))
			{
				_mindSurgeSkillCastCounter = 0;
			}
			
			if (Game.DecrementTimer(ref _currentPyromaniacTimer, dt))
			{
				_currentPyromaniacAbility = null;
			}
			
			Game.DecrementTimer(ref _BombOnDodgeProcTimer, dt);
			
			//All the eternal flame status effect-related cooldowns go here
			Game.DecrementTimer(ref _anticipationTimer, dt);
			Game.DecrementTimer(ref lastDitchTimer, dt);
			Game.DecrementTimer(ref _lastBreathTimer, dt);
			Game.DecrementTimer(ref _safetyMeasuresTimer, dt);
			Game.DecrementTimer(ref _terrorVeilTimer, dt);
			Game.DecrementTimer(ref _spectralRaimentTimer, dt);
			Game.DecrementTimer(ref _endlessStrikesTimer, dt);
			Game.DecrementTimer(ref _nobleCrownTimer, dt);
			Game.DecrementTimer(ref _staticShockAttackTimer, dt);
			Game.DecrementTimer(ref _brillianceMantleTimer, dt);
			Game.DecrementTimer(ref _theEndTimer, dt);
			Game.DecrementTimer(ref _quakeOnAttackTimer, dt);
			Game.DecrementTimer(ref theAbsoluteEffectTimer, dt);
			Game.DecrementTimer(ref _nobleBulwarkEffectTimer, dt);
			Game.DecrementTimer(ref _solarFlareAttackTimer, dt);
			Game.DecrementTimer(ref _sovereignMailTimer, dt);
			Game.DecrementTimer(ref _azureTimer, dt);
			Game.DecrementTimer(ref _nightmaresEmbraceTimer, dt);
			Game.DecrementTimer(ref gaurdianAngelTimer, dt);
			Game.DecrementTimer(ref notYetTimer, dt);
			
			// update mystery chest timers
			if (Game.inTutorial == false)
			{
				Game.DecrementTimer(ref mysteryChestSpawnTimer, dt);
				
				// see if we need to refresh the chest count
				MysteryChestsDropData data = PlayerManager.mysteryChestDropData;
				int serverTimeNow = ServerManager.CurrentUnixTime;
				if (data != null && serverTimeNow > data.resetTimeUnix)
				{
					// refresh our players drop data
					MysteryChestRewardData mysteryChestRewards = DefManager.globalPlayerDataFile.mysteryChestRewards;
					data.chestsRemaining = mysteryChestRewards.numChests;
					data.resetTimeUnix = serverTimeNow + (mysteryChestRewards.resetTimeHours * 60 * 60);
				}
			}
		}
	}
}
