/*
 * Resolves every hit taken by the player and handles the player's damage flash, target highlight,
 * area changes and music. TakeDamage runs a hit through fixed stages: early rejects, then block,
 * dodge, Dark Vigil, gear perks that react to the attacker, flat negation by
 * CheckForDamageReductionEffects, defence maths, shield and Mana Shield absorption, threshold
 * perks, and death-saving effects. Only then does it write the new health back and play feedback.
 * Every path that ignores or absorbs the hit returns false, and true means health was really
 * reduced. EnterNewArea must read the old currentArea before overwriting it, and in a dungeon it
 * may finish inside asynchronous callbacks.
 */
using System;
using CALNEVEL.Utils;
using UnityEngine;
namespace CALNEVEL
{
    public partial class Player : Actor
    {
        /// <summary>
        /// Returns true only when health actually drops. Blocks, dodges, immunities, zero-amount
        /// hits and fully absorbed hits all return false, and so does the Mana Shield path, which
        /// drains AP instead of health. Many gear perks with a chance run even when the hit is
        /// later reduced to nothing by defence or shields.
        /// </summary>
        public override bool TakeDamage(DamageData damageData, Action onBlocked = null)
        {
            if (damageData == null)
            {
                return false;
            }

            if (!IsAlive())
            {
                return false;
            }

            if (Game.state == GameState.Paused)
            {
                return false;
            }

            // Sleep is removed before any block, dodge or immunity check, so even a hit that is
            // then ignored still wakes the player.
            if (HasStatusEffect(StatusEffectType.Sleep))
            {
                RemoveStatusEffectType(StatusEffectType.Sleep);
            }

            // While the super ability plays its intro, every hit is ignored. While it is active,
            // the ability itself decides whether hits land.
            if (superAbility != null)
            {
                if (superAbility.CurrentState == SuperAbilityState.Intro)
                {
                    return false;
                }

                if (superAbility.IsActive())
                {
                    if (!superAbility.CanTakeDamage())
                    {
                        return false;
                    }
                }
            }

            // An invulnerable player still gets a "0" damage label, moved by a random horizontal
            // offset of up to half a unit either side of the body.
            if (Invincible || HasStatusEffect(StatusEffectType.LifeSaver))
            {
                Game.CreateDamageLabel(new Vector3(transform.position.x + UnityEngine.Random.Range(-0.5f, 0.5f), transform.position.y + 0.5f, 0.0f), 0.0f, DamageFontType.Normal);
                return false;
            }

            // The source may be something other than a monster, for example a DoT or an
            // environment hit. In that case monster is null, and every perk that targets or reads
            // the attacker is skipped below.
            var monster = damageData.source as Monster;
            // Set only by a guard break. The hit then skips the dodge roll, goes on to the rest of
            // the pipeline, and is scaled by blockBreakDamageMult once real damage is known.
            var stopProcessingDamage = false;
            if (damageData.canBeBlocked)
            {
                // A block counts if the timed block window is still open or the player is holding
                // the Block state.
                if ((_blockActiveTime > 0) || (state == PlayerState.Block))
                {
                    // A breaking hit clears the block window, starts the block cooldown, kills all
                    // three guard visuals and applies Broken to the player. The Broken effect
                    // records the attacking monster as its source, which may be null.
                    if (damageData.willBreakBlock)
                    {
                        stopProcessingDamage = true;
                        _blockActiveTime = 0;
                        _blockCooldownTime = Game.Def.blockCooldownTime;
                        Game.CreateGenEffect(transform.position, GenEffectType.GuardBreak, -1, transform);
                        GenEffect.IfNotNullKill(_guard);
                        GenEffect.IfNotNullKill(_guardLoop);
                        GenEffect.IfNotNullKill(_guardDisappear);
                        AddStatusEffect(new StatusEffect(StatusEffectType.Broken, monster, GetLevel(), false));
                        Game.CreateBuffLabel(transform.position, LocalizationManager.GetText("ui_battle_shield_broke"), UIInGameLabelType.BrokeShield);
                        Audio.PlaySound(SoundFXType.BattlePlayerBlockBreak);
                        if (state == PlayerState.Block)
                        {
                            state = PlayerState.Alive;
                        }
                    }

                    // A successful block ends the hit here. On-block perks roll, the player is
                    // knocked back anyway (force=true ignores damageData.knockBack), and false is
                    // returned with no health change.
                    if (!stopProcessingDamage)
                    {
                        Game.CreateBuffLabel(transform.position, LocalizationManager.GetText("ui_battle_blocked"), UIInGameLabelType.Block);
                        Audio.PlaySound(SoundFXType.BattlePlayerBlockSuccessful);
                        if (onBlocked != null)
                        {
                            onBlocked();
                        }

                        // This roll reads Game.player's attributes rather than this, so on-block
                        // Shadow Touch is driven by the main player's Twilight Aspect and perk
                        // level.
                        if ((monster != null) && Utils.Random.PassesRandomRoll(Game.player.GetAttributeValue(Attrib.TwilightAspect)))
                        {
                            int perkLevel = 0;
                            if (Game.player.HasPerkId(GearPerkId.ShadowTouch, out perkLevel))
                            {
                                monster.AddStatusEffect(new StatusEffect(StatusEffectType.ShadowTouch, Game.player, perkLevel, false));
                            }
                        }

                        float addApOnBlockChance = GetAttributeValue(Attrib.AddApOnBlockChance);
                        // Chance attributes are truncated to int before rolling, so a chance of
                        // 12.9 rolls as 12.
                        if (Utils.Random.PassesRandomRoll((int)addApOnBlockChance))
                        {
                            Game.AddDebugMessage("AddApOnBlockChance", false);
                            ModifyAP(1, true, false, true);
                        }

                        float stunChanceOnBlock = GetAttributeValue(Attrib.StunChanceOnBlock);
                        if ((monster != null) && Utils.Random.PassesRandomRoll((int)stunChanceOnBlock))
                        {
                            monster.AddStatusEffect(new StatusEffect(StatusEffectType.Stun, this, GetLevel(), false));
                        }

                        float decreasePotionCooldownOnBlock = GetAttributeValue(Attrib.DecreasePotionCooldownOnBlock);
                        if (decreasePotionCooldownOnBlock > 0)
                        {
                            ReducePotionCooldownTime(decreasePotionCooldownOnBlock);
                        }

                        // Spectral Raiments fires at most once per spectralRaimentCooldown. The
                        // spirit starts at the player with zero velocity and then picks a random
                        // target.
                        if ((GetAttributeValue(Attrib.SpectralRaiments) > 0) && (_spectralRaimentTimer <= 0))
                        {
                            int level = GetLevelForAttribEffect(Attrib.SpectralRaiments);
                            Projectile projectile = ProjectileManager.CreateProjectile(ProjectileType.VengefulSpirit, level, transform.position, this, Vector2.zero, 0f);
                            projectile.FindRandomTarget();
                            _spectralRaimentTimer = Game.Def.gearPerkTimers.spectralRaimentCooldown;
                        }

                        KnockbackPlayer(damageData, true);

                        return false;
                    }
                }
            }

            if (!stopProcessingDamage)
            {
                // Only melee hits from a monster that are flagged as dodgeable can be dodged.
                // Ranged, DoT and source-less hits skip straight on.
                if ((damageData.canBeDodged) && (damageData.attackType == AttackType.Melee) && (monster != null))
                {
                    int dodgeChance = GetDodgeChance();
                    if (Utils.Random.PassesRandomRoll(dodgeChance))
                    {
                        int bombChance = (int)GetAttributeValue(Attrib.ThrowBombOnDodge);
                        if (bombChance > 0)
                        {
                            // Bomb-on-dodge fires only while its proc timer sits at exactly zero.
                            // Firing adds bombChance to the timer, so further dodges cannot throw
                            // again until something elsewhere brings the timer back to zero.
                            if (_BombOnDodgeProcTimer == 0)
                            {
                                _BombOnDodgeProcTimer += bombChance;
                                int defId = (int)GetAttributeValue(Attrib.ThrowBombOnDodgeItemDefId);
                                ThrowBomb(defId, "ThrowBombOnDodgeChance");
                            }
                        }

                        if (GetAttributeValue(Attrib.GainApOnDodge) > 0)
                        {
                            ModifyAP(1, true, false, true);
                        }

                        // Assigned, not added: every successful dodge overwrites the pending crit
                        // bonus with the current attribute value.
                        _critChanceIncreaseOnDodge = GetAttributeValue(Attrib.CritChanceIncreaseOnDodge);
                        int counterChance = (int)GetAttributeValue(Attrib.CounterOnDodgeChance);

                        // A successful counter deals damage straight back to the attacker and runs
                        // attack effects. If the counter fails, the dodge animation plays only
                        // when the player is running or idle, so other animations are not cut off.
                        if (Utils.Random.PassesRandomRoll(counterChance))
                        {
                            DamageMonster(monster);
                            CheckAttackEffects();
                            Game.AddDebugMessage("Counter", true);
                        }
                        else
                        {
                            string currentAnim = Body_TinyAnimator.CurrentAnimation;
                            if ((currentAnim == ANIM_Run) || (currentAnim == ANIM_Idle))
                            {
                                this.PlayAnimation(ANIM_dodge, true);
                            }

                            Game.AddDebugMessage("Dodge", true);
                        }

                        // The stat counts dodges only for the main player, and only while health
                        // is critical.
                        if ((this == Game.player) && isCriticalHealth)
                        {
                            PlayerStatManager.IncrementStat(PlayerStat.DodgesWhileAtCriticalHp, 1);
                        }

                        return false;
                    }
                }
            }

            //dark vigil
            if (!IsSuperActive() && HasStatusEffect(StatusEffectType.DarkVigil))
            {
                if (damageData.damageType == DamageType.Physical)
                {
                    if (_darkVigilHitEffect != null)
                    {
                        _darkVigilHitEffect.PlayAnim("idleAnim");
                    }
                    else
                    {
                        _darkVigilHitEffect = Game.CreateGenEffect(transform.position, GenEffectType.DarkVigilBubble, -1, transform);
                    }

                    return false;
                }
            }

            // These attacker-reactive perks fire before any damage reduction, so they can trigger
            // even if the hit later drops to zero.
            if (monster != null)
            {
                //terror veil
                if ((_terrorVeilTimer <= 0) && (GetAttributeValue(Attrib.TerrorVeil) > 0))
                {
                    int level = GetLevelForAttribEffect(Attrib.TerrorVeil);
                    StatusEffect terrorVeil = new StatusEffect(StatusEffectType.TerrorVeil, this, level, false);
                    AddStatusEffect(terrorVeil);
                    _terrorVeilTimer = Game.Def.gearPerkTimers.terrorVeilCooldown;
                }

                if (HasStatusEffect(StatusEffectType.TerrorVeil))
                {
                    var terrorVeils = GetStatusEffectsOfType(StatusEffectType.TerrorVeil);
                    int level = terrorVeils[0].level;
                    StatusEffect poison = new StatusEffect(StatusEffectType.Poison, this, level, false);
                    monster.AddStatusEffect(poison);
                }

                // The End only works against Normal-rarity monsters. It puts a status on the
                // player, and every hit from a normal monster while that status lasts triggers an
                // instant kill on the attacker.
                if (monster.monsterDef.rarity == MonsterRarity.Normal)
                {
                    //the end
                    if ((GetAttributeValue(Attrib.TheEndEffect) > 0) && (_theEndTimer <= 0))
                    {
                        int level = GetLevelForAttribEffect(Attrib.TheEndEffect);
                        _theEndTimer = Game.Def.gearPerkTimers.theEndCooldown;
                        StatusEffect theEnd = new StatusEffect(StatusEffectType.TheEnd, this, level, false);
                        AddStatusEffect(theEnd);
                    }

                    if (HasStatusEffect(StatusEffectType.TheEnd))
                    {
                        DamageData endDamage = new DamageData
                        {
                            source = this,
                            instantKill = true,
                            playInstantKOEffect = true,
                            shouldPauseFrame = true
                        };

                        monster.TakeDamage(endDamage);
                    }
                }

                //twilight shroud
                var twilightChance = GetAttributeValue(Attrib.TwilightShroudChance);
                if (Utils.Random.PassesRandomRoll(twilightChance))
                {
                    int level = GetLevelForAttribEffect(Attrib.TwilightShroudChance);
                    Game.SpawnBattleEffect(BattleEffectType.Dark, this, level, monster.Position, false);
                }

                // Chrono Master is never applied to bosses. Twilight Shroud above has no boss
                // check.
                if (!monster.IsBoss)
                {
                    //Chrono master
                    var chronoMasterChance = GetAttributeValue(Attrib.ChronoMasterChance);
                    if (Utils.Random.PassesRandomRoll(chronoMasterChance))
                    {
                        int level = GetLevelForAttribEffect(Attrib.ChronoMasterChance);
                        StatusEffect chronoMaster = new StatusEffect(StatusEffectType.ChronoMaster, this, level, false);
                        monster.AddStatusEffect(chronoMaster);
                    }
                }
            }

            // This may set damageData.amount to zero. It changes the shared DamageData object, so
            // anything reading the same instance later sees the reduced amount.
            CheckForDamageReductionEffects(damageData);

            // Catches both hits negated just above and hits that arrived with zero damage. Both
            // show a "0" label and stop, so the on-damage perks below never roll for them.
            if (damageData.amount == 0)
            {
                Game.CreateDamageLabel(new Vector3(transform.position.x, transform.position.y + 0.5f, 0.0f), 0.0f, DamageFontType.Normal);
                return false;
            }

            if ((monster != null) && (damageData.attackType == AttackType.Melee))
            {
                if (GetAttributeValue(Attrib.ThunderPlateEffect) > 0)
                {
                    Game.CreateGenEffect(transform.position, GenEffectType.ThunderPlateHitEffect, -1, transform);
                    Audio.PlaySound(SoundFXType.BattleEffectThunderPlate);
                    _thunderPlateHitCounter++;
                    // Thunder Plate counts melee hits from monsters. When the count reaches
                    // thunderPlateHitCounter, it releases a static shock and the count restarts
                    // from zero.
                    if (_thunderPlateHitCounter >= Game.Def.gearPerkTimers.thunderPlateHitCounter)
                    {
                        int level = GetLevelForAttribEffect(Attrib.ThunderPlateEffect);
                        Game.SpawnStaticShock(this, level, false);
                        _thunderPlateHitCounter = 0;
                    }
                }

                float burnChance = GetAttributeValue(Attrib.BurnOnTakeMeleeDmgChance);
                if (Utils.Random.PassesRandomRoll(GetAttributeValue(Attrib.BurnOnTakeMeleeDmgChance)))
                {
                    int level = GetLevelForAttribEffect(Attrib.BurnOnTakeMeleeDmgChance);
                    monster.AddStatusEffect(new StatusEffect(StatusEffectType.Burn, this, level, false));
                }
            }

            float apGainChance = GetAttributeValue(Attrib.APGainOnDamageChance);
            if (Utils.Random.PassesRandomRoll((int)apGainChance))
            {
                Game.AddDebugMessage("APGainOnDamageChance", false);
                ModifyAP(1, true, false, true);
            }

            float freeAbiltiyChance = GetAttributeValue(Attrib.FreeAbilityOnDamageChance);
            if (Utils.Random.PassesRandomRoll((int)freeAbiltiyChance))
            {
                Game.AddDebugMessage("FreeAbilityOnDamageChance", false);
                CastRandomAbilityForFree();
            }

            float counterChance2 = GetAttributeValue(Attrib.ReturnMeleePhysicalDamageChance);
            // Return damage uses the raw incoming amount, before the player's defence is applied.
            // For example, a 40-damage hit with a value of 25 sends 10 back. The returned hit
            // ignores defence, cannot be blocked and cannot itself be returned, which stops it
            // bouncing between the two actors.
            if ((monster != null) && (damageData.attackType == AttackType.Melee) && Utils.Random.PassesRandomRoll((int)counterChance2))
            {
                float valuePerc = GetAttributeValue(Attrib.ReturnMeleePhysicalDamageValue) / 100f;
                DamageData returnDamageData = new DamageData
                {
                    amount = damageData.amount * valuePerc,
                    attackType = AttackType.Other,
                    damageType = DamageType.Physical,
                    source = this,
                    ignoresDefense = true,
                    canBeBlocked = false,
                    knockbackX = 0,
                    knockbackY = GetModifiedKnockbackForce(0.1f),
                    isCriticalHit = false,
                    shouldPauseFrame = true,
                    damageCanBeReturned = false
                };
                monster.TakeDamage(returnDamageData);
                Game.AddDebugMessage("ReturnMeleePhysicalDamageChance", false);
            }

            float retaliateChance = GetAttributeValue(Attrib.RetaliateChance);
            if (Utils.Random.PassesRandomRoll((int)retaliateChance))
            {
                Game.AddDebugMessage("RetaliateChance", false);
                CastRandomAbilityForFree();
            }

            //calc total damage
            float def = GetAttributeValue(Attrib.Defense);
            float defMod = GetAttributeValue(Attrib.DefenceMod);
            float mDef = GetAttributeValue(Attrib.MagicDefense);
            float mDefMod = GetAttributeValue(Attrib.MagicDefenceMod);
            if (Game.GetNumberOfPlayers() == 1)
            {
                float bonusDef = GetAttributeValue(Attrib.SoloDefensePercentIncrease);
                defMod += bonusDef;
            }

            if (isLowHealth)
            {
                float lowHealthDef = GetAttributeValue(Attrib.BonusDefLessThan20PercentHealth);
                defMod += lowHealthDef;
            }

            if (ActorFactory.currentOnScreenMonsters.Count >= 5)
            {
                defMod += GetAttributeValue(Attrib.BonusDef5PlusEnemiesOnScreen);
            }

            if ((monster != null) && (monster.monsterDef.type == MonsterType.Undead))
            {
                float undeadDef = GetAttributeValue(Attrib.UndeadDefenceIncrease);
                defMod += undeadDef;
            }

            if (_hpRatio < 0.5f)
            {
                def += GetAttributeValue(Attrib.PendulumDEF);
            }

            // For example, def 100 with defMod 20 gives totalDef 100 × 1.2 = 120. Magic defence
            // follows the same formula with its own modifier.
            float totalDef = (def) * (1 + defMod / 100);
            float totalMDef = (mDef) * (1 + mDefMod / 100);
            // The receive-damage-type modifier comes back as a percentage and is divided here, so
            // 15 becomes 0.15 before DamageCalculation uses it.
            float damageTypePercentModifiers = GetReceiveDamageTypePercentModifiers(damageData) / 100f;

            float totalDamage = DamageCalculation(damageData, totalDef, totalMDef, damageTypePercentModifiers);
            float currentHp = GetAttributeValue(Attrib.CurrentHealth);
            // Poison can never kill. With 30 HP, a 40-point poison tick is cut to 29. At 0.5 HP
            // the result is clamped to 0 rather than going negative.
            if ((damageData.damageType == DamageType.Poison) && (totalDamage >= currentHp))
            {
                totalDamage = Mathf.Max(0f, currentHp - 1f);
            }

            // The shield soaks damage first. With a shield of 20 and 15 damage, the shield is left
            // at 5 and nothing reaches health. With a shield of 10, the shield goes to -5 and 5
            // reaches health. The shield value itself is not clamped at zero here.
            if (currentShield > 0)
            {
                currentShield -= totalDamage;
                totalDamage = (currentShield >= 0) ? 0 : -currentShield;
                PlayHighlight(Game.def.onQuickShowHighlight);
            }
            
            // From here on, this flag is the return value. It is fixed before the block-break
            // multiplier, so scaling cannot change whether the hit counts as damage.
            var isGettingDamaged = totalDamage > 0;
            if (isGettingDamaged)
            {
                if (monster != null)
                {
                    // Each perk on each piece of gear equipped by the current class is told that
                    // this monster dealt damage.
                    for (int i = 0; i < Singleton<Game>.instance.currentGear.Count; i++)
                    {
                        GearInstance gearInstance = Singleton<Game>.instance.currentGear[i];

                        CharacterClassInst classInst = PlayerManager.CurrentClassInst;
                        if (gearInstance.IsEquipped(classInst))
                        {
                            for (int j = 0; j < gearInstance.perkDefs.Count; j++)
                            {
                                GearPerkDef perkDef = gearInstance.perkDefs[j];
                                perkDef.HandleOnMonsterDealtDamage(gearInstance, monster);
                            }
                        }
                    }
                }

                if (stopProcessingDamage)
                {
                    totalDamage *= Game.def.blockBreakDamageMult;
                }

                ScreenHUD.instance.PlayHealthBarDamageAnimation();

                // Taking damage shortens the hold time of an active special attack by
                // onDmgDepleteTime.
                if (specialAttack.active)
                {
                    specialAttack.holdTime -= Game.Def.specialAttackDefs.onDmgDepleteTime;
                }

                //restoration skill
                gainAPOn25HPLossTicker += totalDamage;
                // Damage taken builds up across hits. Each full RESTORATION_SKILL_DISTANCE of it
                // is exchanged for apPerDistance AP. For example, a ticker at 2.3 times the
                // constant loops twice, grants 2 × apPerDistance and keeps 0.3 times the constant.
                // If the attribute is zero, the ticker keeps growing and is not reduced.
                if (gainAPOn25HPLossTicker >= RESTORATION_SKILL_DISTANCE)
                {
                    float apPerDistance = GetAttributeValue(Attrib.GainAPEvery25HPLoss);
                    if (apPerDistance > 0)
                    {
                        float total = 0;
                        while (gainAPOn25HPLossTicker >= RESTORATION_SKILL_DISTANCE)
                        {
                            gainAPOn25HPLossTicker -= RESTORATION_SKILL_DISTANCE;
                            total += apPerDistance;
                        }

                        ModifyAP(total, true, false, true);
                    }
                }

                if (HasStatusEffect(StatusEffectType.Barrier))
                {
                    Game.CreateGenEffect(Vector2.zero, GenEffectType.BarrierHitEffect, -1, transform);
                }

                // Mana Shield turns the damage into an AP drain: damage times the first shield's
                // Damage attribute. If AP reaches zero, that shield's duration is set to zero.
                // Either way the method returns here, so health, death checks, the damage label
                // and knockback are all skipped.
                if (HasStatusEffect(StatusEffectType.ManaShield))
                {
                    var manaShields = GetStatusEffectsOfType(StatusEffectType.ManaShield);
                    if (manaShields.Count > 0)
                    {
                        float ManaShieldAPDrain = totalDamage * manaShields[0].GetAttributeValue(Attrib.Damage);
                        ModifyAP(-ManaShieldAPDrain, false, true, true);

                        if (GetAttributeValue(Attrib.CurrentAP) <= 0)
                        {
                            manaShields[0].currentDuration = 0;
                        }
                    }

                    return isGettingDamaged;
                }

                float maxHP = GetMaxHP();
                float previousHpRatio = GetHPRatio();
                // The predicted ratio after the hit, clamped to 0..1. For example, 50 HP of 100
                // taking 40 goes from 0.5 to 0.1. It is compared with the pre-hit ratio so that
                // threshold perks fire only on the hit that crosses a threshold.
                float newHpRatio = Mathf.Clamp(currentHp - totalDamage, 0f, maxHP) / maxHP;

                if (GetAttributeValue(Attrib.SafetyMeasures) > 0)
                {
                    // Safety Measures throws a bomb only on the hit that carries health from at
                    // least LOW_RATIO to below it, and only when its cooldown has run out.
                    if ((previousHpRatio >= LOW_RATIO) && (newHpRatio < LOW_RATIO) && (_safetyMeasuresTimer <= 0))
                    {
                        _safetyMeasuresTimer = Game.Def.gearPerkTimers.safetyMeasuresCooldown;

                        const int INDEX = 2; //Scorch potion
                        ThrowBomb(INDEX, string.Empty);
                    }
                }

                //perks below 20% of HP
                if ((previousHpRatio >= CRITICAL_RATIO) && (newHpRatio < CRITICAL_RATIO))
                {
                    //Were entering a critical health ratio
                    //nightmares embrace
                    if ((_nightmaresEmbraceTimer <= 0) && (GetAttributeValue(Attrib.NightmaresEmbraceEffect) > 0))
                    {
                        int level = GetLevelForAttribEffect(Attrib.NightmaresEmbraceEffect);
                        Game.SpawnNightmaresEmbrace(this, level, false);
                        _nightmaresEmbraceTimer = Game.Def.gearPerkTimers.nightmaresEmbraceTimer;
                    }

                    //sovereign mail
                    if ((_sovereignMailTimer <= 0) && (GetAttributeValue(Attrib.SovereignMailEffect) > 0))
                    {
                        BladeArmorData bladeArmorData = Game.Def.battleEffectDefs.bladeArmorData;
                        int level = GetLevelForAttribEffect(Attrib.SovereignMailEffect);
                        AddOrbitingArmor(OrbitingArmorType.BladeArmor, level, GenEffectType.BladeArmor, 1f, bladeArmorData.bladeCount, false, -1, .25F, 1f);
                        _sovereignMailTimer = Game.Def.gearPerkTimers.sovereignMailCooldown;
                    }

                    //Azure
                    if ((_azureTimer <= 0) && (GetAttributeValue(Attrib.AzureEffect) > 0))
                    {
                        int level = GetLevelForAttribEffect(Attrib.AzureEffect);
                        Game.SpawnAzure(this, level, false);
                        _azureTimer = Game.Def.gearPerkTimers.azureCooldown;
                    }

                    //Dark Vigil
                    if (!IsSuperActive() && (GetAttributeValue(Attrib.DarkVigilEffect) > 0))
                    {
                        int level = GetLevelForAttribEffect(Attrib.DarkVigilEffect);
                        var darkVigil = new StatusEffect(StatusEffectType.DarkVigil, this, level, false);
                        AddStatusEffect(darkVigil);
                    }
                }
            }

            // With DebugNoDamage set, health stays the same, but everything else still runs as if
            // damage landed, including labels, flashes, knockback and the true return value.
            if (!DebugNoDamage)
            {
                currentHp -= totalDamage;
            }

            RefreshRatios();
            if (HasStatusEffect(StatusEffectType.Overheal))
            {
                //If our currentHp is down to our max HP or below, then remove our Overheal status effect
                if (currentHp <= attributes.GetAttributeBaseValue(Attrib.Health))
                {
                    RemoveStatusEffectType(StatusEffectType.Overheal);
                }
            }

            if (currentHp < 0)
            {
                currentHp = 0;
            }

            // The death-saving effects are tried in a fixed order and at most one is used. If
            // LastStand is owned but its status cannot be added, the else-if chain skips Last
            // Breath and Last Ditch Effort, and the player stays at zero.
            bool newDeath = currentHp == 0;
            if (newDeath)
            {
                // Last Stand restores 1 HP and adds Invulnerable with a cooldown of 1, but only
                // when the LastStand status is accepted. This means it depends on however
                // AddStatusEffect treats a LastStand that is already present.
                if (GetAttributeValue(Attrib.LastStand) > 0)
                {
                    var lastStand = new StatusEffect(StatusEffectType.LastStand, this, GetLevel(), false);
                    if (AddStatusEffect(lastStand))
                    {
                        var invul = new StatusEffect(StatusEffectType.Invulnverable, this, GetLevel(), false);
                        invul.SetCooldown(1);
                        AddStatusEffect(invul);
                        currentHp = 1;
                        Game.AddDebugMessage("LastStand", true);
                    }
                }
                else if ((GetAttributeValue(Attrib.LastBreath) > 0) && (_lastBreathTimer <= 0) && (GetCurrentAP() > 0))
                {
                    _lastBreathTimer = Game.Def.gearPerkTimers.lastBreathCooldown;
                    Game.StartLastBreathEffect(this);
                    currentHp = 1;
                }
                else if ((GetAttributeValue(Attrib.LastDitchEffort) > 0) && (lastDitchTimer <= 0))
                {
                    lastDitchTimer = Game.Def.gearPerkTimers.lastDitchCooldown;
                    var invul = new StatusEffect(StatusEffectType.Invulnverable, this, GetLevel(), false);
                    AddStatusEffect(invul);
                    Game.CreateGenEffect(transform.position, GenEffectType.LastDitchEffect, -1, transform);
                    currentHp = 1;
                }
            }

            // The critical-health trigger fires only when this hit moves the player into critical
            // health. Staying critical across several hits fires it once.
            var prevIsCriticalHealth = isCriticalHealth;
            attributes.SetBaseValue(Attrib.CurrentHealth, currentHp);
            _hpRatio = currentHp / GetAttributeValue(Attrib.Health);
            if (isCriticalHealth && (prevIsCriticalHealth == false))
            {
                BattleTriggers.TriggerTripped(TriggerType.EnterCriticalHealth, this);
            }

            // DoT ticks make no hit sound. Direct hits play the physical sound for physical damage
            // and the magical sound for every other type.
            if (damageData.fromDot == false)
            {
                if (damageData.damageType == DamageType.Physical)
                {
                    Audio.PlaySound(SoundFXType.BattlePlayerHitPhysical);
                }
                else
                {
                    Audio.PlaySound(SoundFXType.BattlePlayerHitMagical);
                }
            }

            Game.CreateDamageLabel(new Vector3(transform.position.x, transform.position.y + 0.5f, 0.0f), totalDamage, DamageFontType.PlayerTakeDamage);

            FlashForTakingDamage();

            // Death is credited to the monster only for the main player, and it is checked after
            // the death saves, so a saved player records no killer.
            if ((monster != null) && (currentHp <= 0) && (Game.player == this))
            {
                Game.currentStats.killedBy = monster.monsterDef;
                PlayerManager.monsterMastery.KilledByMonster(monster.monsterDef.id);
            }

            // Unlike the block path, knockback here is not forced and applies only when
            // damageData.knockBack is set.
            KnockbackPlayer(damageData, false);

            // Once any hit has done real damage, this flag stays false. Hits that deal no damage
            // cannot set it back to true.
            if (_notDamagedDuringBoss)
            {
                _notDamagedDuringBoss = !isGettingDamaged;
            }

            return isGettingDamaged;
        }

        /// <summary>
        /// Each branch that negates the hit zeroes damageData.amount and returns at once, so the
        /// first matching effect wins. The order is Indomitable for physical melee, then Noble
        /// Crown for magic, then Onyx for any type, then the Omni Helm hit counter.
        /// </summary>
        private void CheckForDamageReductionEffects(DamageData damageData)
        {
            //Indomitable
            float indomitableChance = GetAttributeValue(Attrib.IndomitableChance);
            if ((damageData.damageType == DamageType.Physical) && (damageData.attackType == AttackType.Melee) && Utils.Random.PassesRandomRoll((int)indomitableChance))
            {
                damageData.amount = 0;
                Game.AddDebugMessage("IndomitableChance", false);
                return;
            }

            // Noble Crown is applied on the magic hit that triggers it, and the check below then
            // absorbs that same hit. It keeps absorbing magic hits for as long as the status
            // lasts.
            if (!HasStatusEffect(StatusEffectType.NobleCrown) && (GetAttributeValue(Attrib.NobleCrown) > 0) && (_nobleCrownTimer <= 0) && (damageData.damageType == DamageType.Magical))
            {
                int level = GetLevelForAttribEffect(Attrib.NobleCrown);
                StatusEffect nobleCrown = new StatusEffect(StatusEffectType.NobleCrown, this, level, false);
                AddStatusEffect(nobleCrown);
                _nobleCrownTimer = Game.Def.gearPerkTimers.nobleCrownCooldown;
            }

            if (HasStatusEffect(StatusEffectType.NobleCrown) && (damageData.damageType == DamageType.Magical))
            {
                damageData.amount = 0;
                _nobleCrownShieldEffect.PlayAnim("idleAnim");
                return;
            }

            if (Utils.Random.PassesRandomRoll(GetAttributeValue(Attrib.OnyxEffectChance)))
            {
                damageData.amount = 0;
                PlayFullPaletteAnim(Game.Def.animPaletteDefs.yellowAnim, .75F);
                return;
            }

            // Omni Helm counts only hits that still carry damage. Each omniHelmHitCounter-th such
            // hit is fully absorbed, and the count restarts from zero.
            if (damageData.amount > 0)
            {
                if (GetAttributeValue(Attrib.OmniHelm) > 0)
                {
                    _omniHelmHitCounter++;
                    if (_omniHelmHitCounter >= Game.Def.gearPerkTimers.omniHelmHitCounter)
                    {
                        _omniHelmHitCounter = 0;
                        damageData.amount = 0;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Pushes the player back along the section. With force=true, the knockBack flag on the
        /// DamageData is ignored. Nothing happens during the stop-walking routine, when facing a
        /// boss, or at or below KnockBackCutoffY.
        /// </summary>
        public void KnockbackPlayer(DamageData damageData, bool force = false)
        {
            if (inStopWalkingCR || encounteredAndFacingBoss)
            {
                return;
            }

            if (damageData.knockBack || force)
            {
                if (transform.position.y > KnockBackCutoffY)
                {
                    // The push is 0.1 scaled by the attacker's knockback multiplier, or 0.1 for
                    // non-monster sources. For example, a multiplier of 2 removes 0.2 from section
                    // distance, run distance stats and the restoration ticker. Only section
                    // distance is clamped at zero.
                    var monster = damageData != null && damageData.source is Monster ? damageData.source as Monster : null;
                    var modifier = monster != null ? monster.monsterDef.knockbackMultiplier : 1;
                    var totalKnockback = modifier * 0.1f;
                    distanceOnSection -= totalKnockback;
                    Game.currentStats.distance -= totalKnockback; //Deduct distance only if you get knockbacked. Capture how much you get knocked and add it to the recorded stats.
                    _restorationSkillDistanceTicker -= totalKnockback;
                    if (distanceOnSection < 0)
                    {
                        distanceOnSection = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Both flash methods tint the body and gear with a fixed colour and start a 0.1-second
        /// flash timer. They differ only in the colour used.
        /// </summary>
        public void FlashForItemOrAbilityUse()
        {
            ApplyColorOffset(USE_ITEM_OR_ABILITY_FLASH_COLOR);
            _flashTimer = 0.1f;
        }

        public void FlashForTakingDamage()
        {
            ApplyColorOffset(DAMAGE_FLASH_COLOR);
            _flashTimer = 0.1f;
        }

        /// <summary>
        /// The same offset goes to the body and to every gear slot that is not empty, so worn
        /// equipment flashes together with the body.
        /// </summary>
        public void ApplyColorOffset(Vector4 offset)
        {
            Body_PaletteRenderer.ApplyColorOffset(offset);
            for (int i = 0; i < _allGear.Length; ++i)
            {
                Gear gear = _allGear[i];
                if (gear.IsEmpty() == false)
                {
                    gear.paletteRenderer.ApplyColorOffset(offset);
                }
            }
        }

        /// <summary>
        /// Sets the target colour on the body and every gear slot that is not empty, using the same
        /// value for each.
        /// </summary>
        void ApplyTargetColor(Vector4 targetColor, float value)
        {
            Body_PaletteRenderer.ApplyTargetColor(targetColor, value);
            for (int i = 0; i < _allGear.Length; ++i)
            {
                Gear gear = _allGear[i];
                if (gear.IsEmpty() == false)
                {
                    gear.paletteRenderer.ApplyTargetColor(targetColor, value);
                }
            }
        }

        /// <summary>
        /// Changes only the target-colour value on the body and non-empty gear, and leaves the
        /// colour itself as it is.
        /// </summary>
        void ApplyTargetValue(float value)
        {
            Body_PaletteRenderer.ApplyTargetValue(value);
            for (int i = 0; i < _allGear.Length; ++i)
            {
                Gear gear = _allGear[i];
                if (gear.IsEmpty() == false)
                {
                    gear.paletteRenderer.ApplyTargetValue(value);
                }
            }
        }

        /// <summary>
        /// Applies the highlight colour with value 0, resets the target timer and sets the
        /// highlight flag. The flag and timer drive how that value changes afterwards.
        /// </summary>
        public void HighlightTarget()
        {
            ApplyTargetColor(TARGET_HIGHLIGHT_COLOR, 0);
            _targetTimer = 0;
            _showTargetHighlight = true;
        }

        /// <summary>
        /// Clears the tint by setting a zero colour with value 0, and stops the highlight from
        /// being shown.
        /// </summary>
        public void UnhighlightTarget()
        {
            ApplyTargetColor(Vector4.zero, 0f);
            _targetTimer = 0;
            _showTargetHighlight = false;
        }

        /// <summary>
        /// Enters the next map area only when there is no current area or its id differs from
        /// Map.NextArea, so moving between nodes of the same area does nothing here.
        /// </summary>
        public void HandleAreaTransition(MapNodeDef previousNode)
        {
            MapAreaDef nextArea = Map.NextArea;
            if ((currentArea == null) || (currentArea.id != nextArea.id))
            {
                EnterNewArea(nextArea);
            }
        }

        /// <summary>
        /// Leaving a dungeon or rush is detected by comparing the old currentArea with newArea, so
        /// those checks must run before currentArea is replaced further down.
        /// </summary>
        public void EnterNewArea(MapAreaDef newArea)
        {
            // Music is skipped while the credits roll. The session stats also record the area only
            // outside the credits roll.
            var canPlayMusic = Game.state != GameState.CreditsRoll;
            if (canPlayMusic == true)
            {
                //Capture what area we entered.
                Game.currentStats.sessionStats.areaId = newArea.id;
            }

            // Remembers the node the player was on, or null when there is no section, before the
            // area changes.
            Game.lastNodeBeforeNewArea = onSection != null ? onSection.currentNode : null;

            //Logic for leaving dungeon
            if ((currentArea != null) && (currentArea.areaType == MapAreaType.Dungeon) && (newArea.areaType != MapAreaType.Dungeon) && Game.InDungeon)
            {
                PlayerManager.EndDungeon(Game.currentDungeon.def.dungeonId, false);
            }

            //Logic for leaving rush
            if ((currentArea != null) && (currentArea.areaType == MapAreaType.Rush) && (newArea.areaType != MapAreaType.Rush) && (Rushes.playerRushInstance != null))
            {
                Rushes.EndRush(false);
            }

            //Have all the FTUE stuff in this if statement
            if ((Game.inTutorial) && (currentArea != null) && (currentArea.id == 22) && (newArea.id != 22))
            {
                //set music back to normal, no switch is required. Since we are doing a !=, thenwe should be leaving t2. This is the end of the FTUE.
                canPlayMusic = false;
                Game.inTutorial = false;
                ScreenHUD.instance.ShowElementBits(
                    ScreenHUD.HUDElementType.AbilityButtons |
                    ScreenHUD.HUDElementType.ItemButtons |
                    ScreenHUD.HUDElementType.HpContainer |
                    ScreenHUD.HUDElementType.ApContainer |
                    ScreenHUD.HUDElementType.SuperContainer |
                    ScreenHUD.HUDElementType.ToolContainer |
                    ScreenHUD.HUDElementType.MainTopElements |
                    ScreenHUD.HUDElementType.MainTimeContainer |
                    ScreenHUD.HUDElementType.ChestDistanceBarContainer |
                    ScreenHUD.HUDElementType.CollectablesContainer);

                currentAcceleration = GetAcceleration();
                MetricManager.SubmitFtue(FtueStep.P1_ReachedHills);
            }

            if (canPlayMusic)
            {
                Audio.PlayMusic(newArea.music);
            }

            currentArea = newArea;
            // The per-area stats are replaced with a fresh AreaStats object for the new area, so
            // each area's numbers start from nothing.
            Game.currentStats.areaStats = new AreaStats(newArea);

            // VisitArea reports whether this is the first visit. Only then is the area-discovered
            // metric sent.
            bool isFirstAreaDiscoveredVisit = PlayerManager.areaData.VisitArea(currentArea.id);

            if (isFirstAreaDiscoveredVisit)
            {
                MetricManager.Submit(MetricType.AreaDiscovered, "AreaId", newArea.id);
            }

            // Fishing areas remove the player's perk buddies.
            if (currentArea.areaType == MapAreaType.Fishing)
            {
                Game.player.KillPerkBuddies();
            }

            //Dungeon logic
            if (currentArea.areaType == MapAreaType.Dungeon)
            {
                //If statement means we are not inside a dungeon
                if (Game.InDungeon == false)
                {
                    // The area id is cast straight to a DungeonId, so dungeon areas must share ids
                    // with their dungeons.
                    DungeonId dungeonId = (DungeonId)currentArea.id;

                    // Entering a dungeon from outside is asynchronous. The dungeon is first
                    // discovered, then its def and instance are looked up, then the run is
                    // started. The HUD, the Dungeon object, the power-level status and
                    // OnNewAreaEntered are set up only in the final success callback. If either
                    // step fails, the listeners are never told about the new area.
                    PlayerManager.DiscoverDungeon(dungeonId, (discovered) =>
                    {
                        if (discovered)
                        {
                            DungeonDef dungeonDef;
                            DungeonInst dungeonInst;
                            PlayerManager.dungeonData.SetDungeonDefAndInst(dungeonId, out dungeonInst, out dungeonDef);

                            PlayerManager.StartDungeon(dungeonId, true, (success) =>
                            {
                                if (success)
                                {
                                    Game.player.ContinueWalking();
                                    ScreenHUD.instance.ShowElementBits(
                                           ScreenHUD.HUDElementType.AbilityButtons |
                                           ScreenHUD.HUDElementType.ItemButtons |
                                           ScreenHUD.HUDElementType.HpContainer |
                                           ScreenHUD.HUDElementType.ApContainer |
                                           ScreenHUD.HUDElementType.SuperContainer |
                                           ScreenHUD.HUDElementType.ToolContainer |
                                           ScreenHUD.HUDElementType.MainTopElements |
                                           ScreenHUD.HUDElementType.DungeonTimer |
                                           ScreenHUD.HUDElementType.ChestDistanceBarContainer |
                                           ScreenHUD.HUDElementType.CollectablesContainer);

                                    Game.currentDungeon = new Dungeon(dungeonDef, dungeonInst);
                                    Game.currentDungeon.SetPowerLevelStatusEffect(this);

                                    if (OnNewAreaEntered != null)
                                    {
                                        OnNewAreaEntered(currentArea);
                                    }
                                }
                            });
                        }
                    });
                }
                else
                {
                    // Already inside a dungeon, for example when moving between its areas, only
                    // the power-level status is refreshed and listeners are told about the area
                    // straight away.
                    Game.currentDungeon.SetPowerLevelStatusEffect(this);
                    if (OnNewAreaEntered != null)
                    {
                        OnNewAreaEntered(currentArea);
                    }
                }
            }
            else
            {
                if (OnNewAreaEntered != null)
                {
                    OnNewAreaEntered(currentArea);
                }
            }
        }

        /// <summary>
        /// Music set on the current map node takes priority over the area's music. If neither has
        /// any, MusicType.NONE is returned.
        /// </summary>
        public MusicType GetCurrentMusic()
        {
            var type = MusicType.NONE;
            if ((onSection != null) && (onSection.currentNode.music != MusicType.NONE))
            {
                type = onSection.currentNode.music;
            }
            else if ((currentArea != null) && (currentArea.music != MusicType.NONE))
            {
                type = currentArea.music;
            }

            return type;
        }

        /// <summary>
        /// Does nothing when GetCurrentMusic finds no music, so the track already playing keeps
        /// going.
        /// </summary>
        public void PlayCurrentMusic()
        {
            var musicType = GetCurrentMusic();
            if (musicType != MusicType.NONE)
            {
                Audio.PlayMusic(musicType);
            }
        }
    }
}
