/*
 * Applies HP and AP changes to the player and plays their effects, labels and HUD animations, and
 * keeps the cached _hpRatio and _apRatio in step with each write. It ticks the abilities and
 * battle items held in the _abilities and _battleItems slot arrays, adjusts their cooldowns and
 * routes targeted input to whichever of them is waiting in cast mode. GetAttributeValue layers
 * situational and luck-based bonuses over the stored attribute values, and GetConditionalValue
 * turns a Condition into an integer drawn from game progress, the current map or player state.
 * Status-effect additions rescale current HP and AP and attach visuals, and coroutines drive the
 * stop-walking slowdown and hop height.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    public partial class Player : Actor
    {
        /// <summary>
        /// Heal requests are dropped while the player is dead, dying or at zero HP. Healing is
        /// capped at max Health but the label shows the requested amount: at 90/100 a heal of 30
        /// stores 100 and still shows 30.
        /// </summary>
        public override void HealHP(float amount, bool playEffect = true)
        {
            float currentHealth = GetAttributeValue(Attrib.CurrentHealth);
            float health = GetAttributeValue(Attrib.Health);
            if (currentHealth <= 0 || state == PlayerState.Dead || state == PlayerState.Dying)
            {
                return;
            }
            // Only the upper bound is applied here, so a negative amount lowers CurrentHealth with
            // no floor.
            currentHealth += amount;
            currentHealth = Mathf.Min(currentHealth, health);
            attributes.SetBaseValue(Attrib.CurrentHealth, currentHealth);
            // The cached ratio is what GetHPRatio-style readers and AddStatusEffect rely on, so it
            // must be refreshed on every CurrentHealth write.
            _hpRatio = currentHealth / health;
            Vector3 alittleHigher = transform.position;
            if (playEffect)
            {
                EffectManager.PlayFgEffect(EffectType.HealPlusFg, alittleHigher, transform, parent: this, paletteVariation: 0);
                EffectManager.PlayBgEffect(EffectType.HealPlusBg, alittleHigher, transform, parent: this, paletteVariation: 0);
                PlayFullPaletteAnim(Game.Def.animPaletteDefs.greenAnim, 1);
            }

            // The label is created even when playEffect is false; only the particle and palette
            // effects are optional.
            Game.CreateDamageLabel(CenterPos + _hpLabelOffset, amount, DamageFontType.HealHP);

            // The HUD heal animation runs only for positive amounts, while MadeNoise below runs on
            // every heal that passes the early return.
            if (amount > 0)
            {
                ScreenHUD.instance.PlayHealthBarHealAnimation();
            }

            MadeNoise();
        }

        public float GetCurrentAP()
        {
            return GetAttributeValue(Attrib.CurrentAP);
        }

        public float GetMaxAP()
        {
            return GetAttributeValue(Attrib.AbilityPoints);
        }

        /// <summary>
        /// Returns the cached ratio set by ModifyAP, ElixirModifyHPAP and AddStatusEffect's rescale
        /// path, not a fresh division of the attributes.
        /// </summary>
        public float GetAPRatio()
        {
            return _apRatio;
        }

        /// <summary>
        /// Adds amount to CurrentAP clamped to [0, max AP], then picks feedback by sign: positive
        /// gains can show particles, a label and a bar animation; negative changes always animate
        /// the AP bar but only show a label when both showNumber and showNegativeDmgNumber are set.
        /// A zero amount changes nothing visible.
        /// </summary>
        public void ModifyAP(float amount, bool playGainEffect = true, bool showNegativeDmgNumber = false, bool showNumber = true)
        {
            float currentAP = GetCurrentAP();
            float maxAP = GetMaxAP();
            // isLowAP is read before and after the write so the Brilliance Mantle check can detect
            // the moment AP drops into the low range rather than firing on every call while it
            // stays low.
            bool wasLowAP = this.isLowAP;

            // Example: 8 of 10 AP plus 5 gives 13, clamped to 10; 3 minus 5 gives -2, clamped to
            // 0.
            float newCurrentAP = Mathf.Clamp(currentAP + amount, 0, maxAP);

            attributes.SetBaseValue(Attrib.CurrentAP, newCurrentAP);
            _apRatio = newCurrentAP / maxAP;

            bool isNowLowAp = isLowAP;

            if (amount > 0)
            {
                Vector3 alittleHigher = transform.position;
                
                if (playGainEffect)
                {
                    EffectManager.PlayFgEffect(EffectType.ap_gain, alittleHigher, transform, parent: this, paletteVariation: 1);
                    PlayFullPaletteAnim(Game.Def.animPaletteDefs.blueAnim, 1);
                }
                if (showNumber)
                {
                    Game.CreateDamageLabel(CenterPos + _apLabelOffset, amount, DamageFontType.HealAP);
                    if (amount > 0)
                    {
                        ScreenHUD.instance.PlayApBarGainAnimation();
                    }
                }
            }
            else if (amount < 0)
            {
                if (showNumber)
                {
                    if (showNegativeDmgNumber)
                    {
                        // Negative labels use CenterPos without the AP label offset used for
                        // gains.
                        Game.CreateDamageLabel(CenterPos, amount, DamageFontType.HealAP);
                    }
                    
                }
                ScreenHUD.instance.PlayApBarDamageAnimation();
            }

            // Spawns the mantle only on a transition into low AP, only if the player has the
            // BrillianceMantle attribute, and only when its cooldown timer has run out; the timer
            // is reset to the configured cooldown before spawning.
            if (!wasLowAP && isNowLowAp && GetAttributeValue(Attrib.BrillianceMantle) > 0 && _brillianceMantleTimer <= 0)
            {
                _brillianceMantleTimer = Game.Def.gearPerkTimers.brillianceMantleCooldown;
                int level = GetLevelForAttribEffect(Attrib.BrillianceMantle);
                Game.SpawnBrillianceMantle(this, level, false);
            }
        }

        /// <summary>
        /// Changes HP and AP together with a single combined effect. New values are computed first,
        /// but nothing is written if the player is dead, dying or at zero HP. HP is capped only at
        /// max, AP is clamped to [0, max].
        /// </summary>
        public void ElixirModifyHPAP(float hpAmount, float apAmount, bool playGainEffect = true)
        {
            float currentHealth = GetCurrentHP();
            float maxHealth = GetMaxHP();
            float currentAP = GetCurrentAP();
            float maxAP = GetMaxAP();

            float newCurrentHP = Mathf.Min(currentHealth + hpAmount, maxHealth);
            float newCurrentAP = Mathf.Clamp(currentAP + apAmount, 0, maxAP);

            if (currentHealth <= 0 || state == PlayerState.Dead || state == PlayerState.Dying)
            {
                return;
            }

            attributes.SetBaseValue(Attrib.CurrentHealth, newCurrentHP);
            attributes.SetBaseValue(Attrib.CurrentAP, newCurrentAP);
            _hpRatio = newCurrentHP / maxHealth;
            _apRatio = newCurrentAP / maxAP;

            Vector3 alittleHigher = transform.position;
            
            // playGainEffect controls only the particles and palette flash; both labels, both HUD
            // animations and MadeNoise run regardless of the sign of the amounts.
            if (playGainEffect)
            {
                EffectManager.PlayFgEffect(EffectType.ap_gain, alittleHigher, transform, parent: this, paletteVariation: 3);
                EffectManager.PlayFgEffect(EffectType.HealPlusFg, alittleHigher, transform, parent: this, paletteVariation: 3);
                EffectManager.PlayBgEffect(EffectType.HealPlusBg, alittleHigher, transform, parent: this, paletteVariation: 3);
                PlayFullPaletteAnim(Game.Def.animPaletteDefs.lightPurpleAnim, 1);
            }

            Game.CreateDamageLabel(CenterPos + _hpLabelOffset, hpAmount, DamageFontType.HealHP);
            Game.CreateDamageLabel(CenterPos + _apLabelOffset, apAmount, DamageFontType.HealAP);
            ScreenHUD.instance.PlayHealthBarHealAnimation();
            ScreenHUD.instance.PlayApBarGainAnimation();
            MadeNoise();
        }

        /// <summary>
        /// Regeneration is a per-second rate scaled by deltaTime; passing false and showNumber:
        /// false keeps the per-frame trickle silent, with no effect, label or bar animation.
        /// Example: regen 2 at deltaTime 0.016 adds 0.032 AP.
        /// </summary>
        private void UpdateAbilities(float deltaTime)
        {
            float apRegen = GetAttributeValue(Attrib.AbilityPointRegen);
            ModifyAP(apRegen * deltaTime, false, showNumber: false);

            // Ability slots may be empty, so each is null-checked before ticking.
            for (int i = 0; i < _abilities.Length; i++)
            {
                if (_abilities[i] != null)
                {
                    _abilities[i].Tick(deltaTime);
                }
            }
        }

        /// <summary>
        /// A Mage with an active super can cancel any animation; otherwise only the listed attack,
        /// cheer, dodge, idle, lane-move, run and guard animations are interruptible, judged by
        /// CurrentAnimation.
        /// </summary>
        public bool CanCancelAnimation(string from)
        {
            string checkAnim = CurrentAnimation;
            if (ClassInst.classDefId == CharacterClass.Mage && IsSuperActive())
            {
                return true;
            }
            
            bool result = checkAnim == ANIM_Attack || checkAnim == ANIM_attack_2 || checkAnim == ANIM_cheer
                || checkAnim == ANIM_dodge || checkAnim == ANIM_FrontIdle || checkAnim == ANIM_Idle
                || checkAnim == ANIM_move_lanes || checkAnim == ANIM_move_lanes_2 || checkAnim == ANIM_Run || checkAnim == ANIM_guard;
            return result;
        }

        public bool IsUsingAbility()
        {
            return _currentAbility != null;
        }

        /// <summary>
        /// Both enable and disable act only on the ability currently being used; with none, the
        /// call does nothing. Enabling also calls MadeNoise.
        /// </summary>
        public void EnableAbility()
        {
            if (_currentAbility != null)
            {
                _currentAbility.EnableAbility();
                MadeNoise();
            }
        }

        public void DisableAbility()
        {
            if (_currentAbility != null)
            {
                _currentAbility.DisableAbility();
            }
        }

        /// <summary>
        /// Returns true if any non-empty ability slot reports cast mode; the || stops calling
        /// IsInCastMode once one has matched.
        /// </summary>
        public bool IsAbilityInCastMode()
        {
            bool inCastMode = false;
            for (int i = 0; i < _abilities.Length; i++)
            {
                inCastMode = inCastMode || (_abilities[i] != null && _abilities[i].IsInCastMode());
            }
            return inCastMode;
        }

        /// <summary>
        /// Every ability except the one passed in gets its cooldown reduced by the same time; the
        /// comparison is by reference, so another slot holding the same ability object would also
        /// be skipped.
        /// </summary>
        public void ReduceOtherAbilitiesCooldown(BattleAbility castedAbility, float cooldownReduceTime)
        {
            for (int i = 0; i < _abilities.Length; i++)
            {
                BattleAbility ba = _abilities[i];
                if (ba == null)
                {
                    continue;
                }

                if (ba != castedAbility)
                {
                    ba.ReduceCooldown(cooldownReduceTime);
                }
            }
        }

        /// <summary>
        /// Slots are skipped by ability definition id, not by slot index; with the default -1 every
        /// ability is zeroed unless a definition uses -1 as its id.
        /// </summary>
        public void ZeroAllAbilityCooldowns(int skipThisAbility = -1)
        {
            for (int i = 0; i < _abilities.Length; i++)
            {
                BattleAbility ba = _abilities[i];
                if (ba == null)
                {
                    continue;
                }

                if (ba.AbilityDef.id != skipThisAbility)
                {
                    ba.ZeroOutCooldown();
                }
            }
        }

        /// <summary>
        /// Does nothing while another ability is in use. Candidates are non-empty slots that are
        /// off cooldown and not targetable, so the chosen ability needs no target position; slot
        /// indices are collected and one is picked at random, then Use is called with true.
        /// </summary>
        public void CastRandomAbilityForFree()
        {
            if (_currentAbility != null)
            {
                return;
            }

            List<int> usableAbilities = new List<int>();
            for (int i = 0; i < _abilities.Length; i++)
            {
                BattleAbility ba = _abilities[i];
                if (ba == null)
                {
                    continue;
                }

                if (!ba.IsOnCooldown() && !ba.IsTargetable())
                {
                    usableAbilities.Add(i);
                }
            }

            // With no candidate, no ability is cast and nothing else happens.
            if (usableAbilities.Count == 0)
            {
                return;
            }

            int randAbilityIndex = usableAbilities.RandElement();
            BattleAbility ability = _abilities[randAbilityIndex];
            ability.Use(true);
        }

        /// <summary>
        /// Out-of-range indices return null, the same result as an empty slot.
        /// </summary>
        public BattleItem GetBattleItem(int index)
        {
            if (index < 0 || index >= _battleItems.Length)
            {
                return null;
            }

            return _battleItems[index];
        }

        /// <summary>
        /// Unlike GetBattleItem there is no range check, so an out-of-range slotIndex throws.
        /// Non-null items are given this player as owner; passing null clears the slot.
        /// </summary>
        public void SetBattleItem(int slotIndex, BattleItem battleItem)
        {
            _battleItems[slotIndex] = battleItem;
            if (battleItem != null)
            {
                battleItem.SetPlayer(this);
            }
        }

        private void TickBattleItems(float deltaTime)
        {
            for (int i = 0; i < _battleItems.Length; i++)
            {
                if (_battleItems[i] != null)
                {
                    _battleItems[i].Tick(deltaTime);
                }
            }
        }

        public bool IsBattleItemInCastMode()
        {
            bool inCastMode = false;
            for (int i = 0; i < _battleItems.Length; i++)
            {
                inCastMode = inCastMode || (_battleItems[i] != null && _battleItems[i].IsInCastMode());
            }
            return inCastMode;
        }

        /// <summary>
        /// Each equipped item with the same definition as item always receives the cooldown; items
        /// with other definitions receive it only when type is not None, so None limits the
        /// cooldown to copies of the used item. Each receiver decides what to do with the type
        /// itself.
        /// </summary>
        public void SetBattleItemCooldownForType(ItemSharedCooldownType type, float cooldown, ItemInst item)
        {
            for (int i = 0; i < _battleItems.Length; i++)
            {
                if (_battleItems[i] != null)
                {
                    bool isSameItem = _battleItems[i].ItemDef == item.Def;
                    bool canReduceCooldown = isSameItem || (!isSameItem && type != ItemSharedCooldownType.None);
                    if (canReduceCooldown)
                    {
                        _battleItems[i].SetSharedCooldownTime(type, cooldown);
                    }
                }
            }
        }

        /// <summary>
        /// Applies to battle items only; the next method applies to battleTool only.
        /// </summary>
        public void ReduceItemCooldownsByPercentOfBaseCooldown(float percent)
        {
            for (int i = 0; i < _battleItems.Length; i++)
            {
                if (_battleItems[i] != null)
                {
                    _battleItems[i].ReduceCurrentCooldownByPercentOfBaseCooldown(percent);
                }
            }
        }

        public void ReduceBattleCooldownsByPercentOfBaseCooldown(float percent)
        {
            if (battleTool != null)
            {
                battleTool.ReduceCooldownByPercent(percent);
            }
        }

        /// <summary>
        /// Only items whose definition subtype is Potion are affected.
        /// </summary>
        private void ReducePotionCooldownTime(float time)
        {
            for (int i = 0; i < _battleItems.Length; i++)
            {
                if (_battleItems[i] != null && _battleItems[i].ItemDef.subtype == ItemSubtype.Potion)
                {
                    _battleItems[i].ReduceCooldown(time);
                }
            }
        }

        /// <summary>
        /// Counts non-empty slots whose item reports being on cooldown.
        /// </summary>
        private int GetNumberOfItemsOnCooldown()
        {
            int numItemsOnCooldown = 0;
            for (int i = 0; i < _battleItems.Length; i++)
            {
                if (_battleItems[i] != null && _battleItems[i].IsOnCooldown())
                {
                    ++numItemsOnCooldown;
                }
            }
            return numItemsOnCooldown;
        }

        /// <summary>
        /// Tallies uses per item definition id. The stored pair is changed through the dictionary
        /// indexer, which C# allows only for a reference type, so the same object is updated in
        /// place.
        /// </summary>
        public void UseItem(int itemDefId)
        {
            if (_usedItems.ContainsKey(itemDefId))
            {
                _usedItems[itemDefId].count += 1;
            }
            else
            {
                ItemIdCountPair countPair = new ItemIdCountPair
                {
                    itemDefId = itemDefId,
                    count = 1
                };
                _usedItems[itemDefId] = countPair;
            }
        }
        /// <summary>
        /// Copies the tallies into a new list before clearing, so the returned array holds every
        /// use since the last call and the next call starts from empty.
        /// </summary>
        public ItemIdCountPair[] GetAndClearUsedItems()
        {
            List<ItemIdCountPair> itemIdCountPair = new List<ItemIdCountPair>(_usedItems.Values);
            _usedItems.Clear();
            return itemIdCountPair.ToArray();
        }

        /// <summary>
        /// Scales Luck by the increment and clamps to [0, cap]. Example: increment 2, Luck 10, cap
        /// 15 gives 20, clamped to 15; negative Luck gives 0.
        /// </summary>
        public float CalculateLuckFactor(float luckIncrement, float luckCapAmount)
        {
            return Mathf.Clamp((luckIncrement * GetAttributeValue(Attrib.Luck)), 0, luckCapAmount);
        }

        /// <summary>
        /// True only for strictly positive values, so zero and negative values, and the zero
        /// returned when attributes is null, all count as absent.
        /// </summary>
        public bool HasAttribVal(Attrib attrib)
        {
            return GetAttributeValue(attrib) > 0;
        }

        /// <summary>
        /// Starts from the stored value and then applies a per-attribute modifier; attributes
        /// without a case are returned as stored.
        /// </summary>
        public override float GetAttributeValue(Attrib attribute)
        {
            // Returning 0 before attributes exist keeps every caller, including the recursive
            // lookups below, free of null checks.
            if (attributes == null)
            {
                return 0;
            }

            float val = attributes.GetAttributeValue(attribute);
            switch (attribute)
            {
                case Attrib.Strength:
                    // The bonus is read through this same method; its attribute has no case of its
                    // own, so the recursion ends after one step.
                    if (isLowHealth)
                    {
                        float bonusStrength = GetAttributeValue(Attrib.BonusStrengthLessThan20PercentHealth);
                        val += bonusStrength;
                    }
                    break;
                case Attrib.Agility:
                    // The agility attribute is a percentage: base 10 with 25 gives 10 * 1.25 =
                    // 12.5. The rule depends on the on-screen monster count at the moment of the
                    // call, so the value can change between frames.
                    if (ActorFactory.currentOnScreenMonsters.Count <= 3)
                    {
                        float agilityMultplier = GetAttributeValue(Attrib.AgilityIncrease3OrLessEnemies);
                        val *= (1.0f + agilityMultplier / 100f);
                    }
                    break;
                case Attrib.RmNegStatEffectOnHPPotUsePerc:
                    // Increase and cap are divided by 100 to make a fraction, which then
                    // multiplies the value. Example: increase 1, Luck 10, cap 20 gives a factor of
                    // 0.1 and a value scaled by 1.1.
                    val *= 1f + CalculateLuckFactor(Game.def.luckData.luckRejuvenateIncrease / 100f, Game.def.luckData.luckRejuvenateCap / 100f);
                    break;
                case Attrib.DontConsumeBattleItemOnUseChance:
                    // The chance attributes in this group add the clamped luck factor directly,
                    // with no division by 100.
                    val += CalculateLuckFactor(Game.def.luckData.luckFreeItemIncrease, Game.def.luckData.luckFreeItemAbilityCap);
                    break;
                case Attrib.DoubleCastAbilityChance:
                    val += CalculateLuckFactor(Game.def.luckData.luckCopyAbilityIncrease, Game.def.luckData.luckCopyAbilityCap);
                    break;
                case Attrib.FreeAbilityOnAttackChance:
                    val += CalculateLuckFactor(Game.def.luckData.luckAutoAbilityIncrease, Game.def.luckData.luckAutoAbilityCap);
                    break;
                case Attrib.BetterQualityRareLoot:
                    val += CalculateLuckFactor(Game.def.luckData.luckScavengeRareIncrease, Game.def.luckData.luckScavengeRareCap);
                    break;
                case Attrib.BetterQualityMythicalLoot:
                    val += CalculateLuckFactor(Game.def.luckData.luckScavengeMythicIncrease, Game.def.luckData.luckScavengeMythicCap);
                    break;
                case Attrib.BetterQualityLegendaryLoot:
                    val += CalculateLuckFactor(Game.def.luckData.luckScavengeLegendaryIncrease, Game.def.luckData.luckScavengeLegendaryCap);
                    break;
                case Attrib.CriticalChance:
                    // Critical chance is scaled like the rejuvenate case above: multiplied by one
                    // plus a luck fraction rather than added to.
                    val *= 1.0f + CalculateLuckFactor(Game.def.luckData.luckCriticalIncrease / 100f, Game.def.luckData.luckCriticalCap / 100f);
                    break;
            }

            return val;
        }

        /// <summary>
        /// Abilities and battle items are both checked; either one waiting for a target counts as
        /// cast mode.
        /// </summary>
        public bool IsInCastMode()
        {
            return IsBattleItemInCastMode() || IsAbilityInCastMode();
        }

        public override Attributes GetAttributes()
        {
            return this.attributes;
        }

        /// <summary>
        /// Abilities take precedence over items. Only the first slot found in cast mode receives
        /// the target position; the loop stops after it.
        /// </summary>
        public void HandleActiveActionInCastMode(Vector3 worldPosition)
        {
            if (IsAbilityInCastMode())
            {
                for (int i = 0; i < _abilities.Length; i++)
                {
                    if (_abilities[i] != null && _abilities[i].IsInCastMode())
                    {
                        _abilities[i].UseTargetted(worldPosition);
                        break;
                    }
                }
            }
            else if (IsBattleItemInCastMode())
            {
                for (int i = 0; i < _battleItems.Length; i++)
                {
                    if (_battleItems[i] != null && _battleItems[i].IsInCastMode())
                    {
                        _battleItems[i].UseTargetted(worldPosition);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Full charge is any percent of 1.0 or above.
        /// </summary>
        public bool IsSuperFullyCharged()
        {
            return GetSuperChargePercent() >= 1.0f;
        }

        /// <summary>
        /// With no super ability these helpers report not in intro, not active and not-active true,
        /// so callers can treat a missing super as idle.
        /// </summary>
        public bool IsSuperInIntroState()
        {
            return superAbility != null ? superAbility.IsInIntroState() : false;
        }

        public bool IsSuperActive()
        {
            return superAbility != null ? superAbility.IsActive() : false;
        }

        public bool IsSuperNotActive()
        {
            return superAbility == null || superAbility.IsNotActive();
        }

        /// <summary>
        /// Touches are ignored while the super is attacking or still in its intro.
        /// </summary>
        public void SuperHandleTouch(Vector3 worldPos)
        {
            if (superAbility != null && !superAbility.IsAttacking() && !IsSuperInIntroState())
            {
                superAbility.HandleTouch(worldPos);
            }
        }

        /// <summary>
        /// Without a super ability the player can always take damage.
        /// </summary>
        public bool CanTakeDamageWhileInSuper()
        {
            return superAbility != null ? superAbility.CanTakeDamage() : true;
        }

        public SkillInst GetSkill(Skill skill)
        {
            return _classInst.GetSkillInstance(skill);
        }
        
        /// <summary>
        /// The handler decides whether a monster's attack is blocked; with no handler or a null
        /// monster the attack is never blocked.
        /// </summary>
        public bool CollisionWithProtection(Monster monster)
        {
            if (monster != null && OnMonsterAttackAttempt != null)
            {
                return OnMonsterAttackAttempt.Invoke(monster);
            }
            return false;
        }

        /// <summary>
        /// Returns -1 when the condition fails. Presence checks return condition.requiredValue on
        /// success, while measured types such as loop count, player level, class, mastery points,
        /// spent total, account age and progress return the measured number.
        /// </summary>
        public int GetConditionalValue(Condition condition)
        {
            int conditionalValue = -1;
            switch (condition.type)
            {
                case ConditionType.HasAchievement:
                    {
                        if (PlayerManager.playerAchievements.achieveDic.ContainsKey(condition.requiredValue))
                        {
                            conditionalValue = condition.requiredValue;
                        }
                    }
                    break;
                // This type is not evaluated here and always yields -1.
                case ConditionType.HasCustomCondition:
                    break;
                case ConditionType.HasPlayerPerkActive:
                    {
                        PlayerPerkInst perk = PlayerManager.GetPlayerPerkInstance(condition.requiredValue);
                        if (perk != null && perk.active)
                        {
                            conditionalValue = condition.requiredValue;
                        }
                    }
                    break;
                case ConditionType.HasSkill:
                    {
                        SkillInst skillInst = GetSkill((Skill)condition.requiredValue);
                        if (skillInst != null && skillInst.level >= 1)
                        {
                            conditionalValue = condition.requiredValue;
                        }
                    }
                    break;
                case ConditionType.HasKeyItem:
                    {
                        if (PlayerManager.keyItems.keyItemDic.ContainsKey(condition.requiredValue))
                        {
                            conditionalValue = condition.requiredValue;
                        }
                    }
                    break;
                case ConditionType.DoesntHaveKeyItem:
                    {
                        if (!PlayerManager.keyItems.keyItemDic.ContainsKey(condition.requiredValue))
                        {
                            conditionalValue = condition.requiredValue;
                        }
                    }
                    break;
                case ConditionType.HasTool:
                    {
                        if (PlayerManager.HasToolInst(condition.requiredValue))
                        {
                            conditionalValue = condition.requiredValue;
                        }
                    }
                    break;
                case ConditionType.WorldLoopNumber:
                    {
                        conditionalValue = Game.currentStats.loopCount;
                    }
                    break;
                case ConditionType.DoesntHaveTool:
                    {
                        if (!PlayerManager.HasToolInst(condition.requiredValue))
                        {
                            conditionalValue = condition.requiredValue;
                        }
                    }
                    break;
                case ConditionType.BreakableBrokeId:
                    {
                        // The node is looked up on the current map by the required id, and the
                        // success flag is read only when the node is of the expected component
                        // type.
                        NodeComponent nc = Map.CurrentMap.GetNodeComponent(condition.requiredValue);
                        if (nc != null && nc is BreakableNC && (nc as BreakableNC).broken)
                        {
                            conditionalValue = condition.requiredValue;
                        }
                    }
                    break;
                case ConditionType.TriggerSetOffId:
                    {
                        NodeComponent nc = Map.CurrentMap.GetNodeComponent(condition.requiredValue);
                        if (nc != null && nc is TriggerNC && (nc as TriggerNC).triggered)
                        {
                            conditionalValue = condition.requiredValue;
                        }
                    }
                    break;
                case ConditionType.SwitchCorrectId:
                    {
                        NodeComponent nc = Map.CurrentMap.GetNodeComponent(condition.requiredValue);
                        if (nc != null)
                        {
                            if (nc is SwitchNC && (nc as SwitchNC).correctChoice)
                            {
                                conditionalValue = condition.requiredValue;
                            }
                        }
                        else
                        {
                            condition.canEvaluate = false;
                        }
                    }
                    break;
                case ConditionType.SwitchWrongId:
                    {
                        NodeComponent nc = Map.CurrentMap.GetNodeComponent(condition.requiredValue);
                        if (nc != null && nc is SwitchNC && (nc as SwitchNC).wrongChoice)
                        {
                            conditionalValue = condition.requiredValue;
                        }
                    }
                    break;
                case ConditionType.CmpOfIdSpawned:
                case ConditionType.CmpOfIdNotSpawned:
                    {
                        NodeComponent nc = Map.CurrentMap.GetNodeComponent(condition.requiredValue);
                        if (nc != null)
                        {
                            // One block serves both spawn conditions; && binds tighter than ||, so
                            // each side pairs a condition type with its matching spawn flag.
                            if (condition.type == ConditionType.CmpOfIdSpawned && nc.spawnedIntoWorldAtSomePoint
                                || condition.type == ConditionType.CmpOfIdNotSpawned && !nc.spawnedIntoWorldAtSomePoint)
                            {
                                conditionalValue = condition.requiredValue;
                            }
                        }
                    }
                    break;
                case ConditionType.KeyItemActive:
                    {
                        if (PlayerManager.keyItems.keyItemDic.TryGetValue(condition.requiredValue, out KeyItemInst keyItem))
                        {
                            KeyItemDef def = DefManager.GetKeyItemDef(condition.requiredValue);
                            // Toggleable key items count only while their status is Active; others
                            // count as soon as they are owned. A missing definition yields -1 even
                            // if the item is owned.
                            if (def != null)
                            {
                                if (def.canToggle)
                                {
                                    if (keyItem.status == (int)KeyItemStatus.Active)
                                    {
                                        conditionalValue = condition.requiredValue;
                                    }
                                }
                                else
                                {
                                    conditionalValue = condition.requiredValue;
                                }
                            }
                        }
                    }
                    break;
                case ConditionType.PlayerClass:
                    {
                        conditionalValue = (int)PlayerManager.CurrentCharacterClass;
                    }
                    break;
                case ConditionType.PlayerLevel:
                    {
                        conditionalValue = PlayerManager.PlayerLevel;
                    }
                    break;
                case ConditionType.NPCRescued:
                    {
                        // The NPC's state, cast to int, must equal requiredValue2 exactly.
                        if ((int)PlayerManager.npcStateData.GetNPCState((Character)condition.requiredValue) == condition.requiredValue2)
                        {
                            conditionalValue = condition.requiredValue;
                        }
                    }
                    break;
                case ConditionType.SeenCutscene:
                    {
                        if (Game.localDataInstance.HasCutSceneBeenSeen((CutSceneId)condition.requiredValue))
                        {
                            conditionalValue = condition.requiredValue;
                        }
                    }
                    break;
                case ConditionType.NotSeenCutscene:
                    {
                        if (!Game.localDataInstance.HasCutSceneBeenSeen((CutSceneId)condition.requiredValue))
                        {
                            conditionalValue = condition.requiredValue;
                        }
                    }
                    break;
                case ConditionType.MonsterMasteryScore:
                    {
                        conditionalValue = PlayerManager.monsterMastery.GetMonsterMasteryPoints();
                    }                    
                    break;
                case ConditionType.MinecartLap:
                    {
                        // Outside the minecart minigame, or when its info is null, the result
                        // stays -1.
                        if (Game.currentMinigame != null && Game.currentMinigame is MinecartMadness)
                        {
                            conditionalValue = MinecartMadness.info != null ? MinecartMadness.info.totalTrackLoops : -1;
                        }
                    }
                    break;
                case ConditionType.KilledMonsterId:
                    {
                        if (PlayerManager.monsterMastery.HasKilledMonster(condition.requiredValue))
                        {
                            conditionalValue = condition.requiredValue;
                        }
                    }
                    break;
                case ConditionType.DiscoveredArea:
                    {
                        if (PlayerManager.areaData.HasVisitedArea(condition.requiredValue))
                        {
                            conditionalValue = condition.requiredValue;
                        }
                    }
                    break;
                case ConditionType.NotDiscoveredArea:
                    {
                        if (!PlayerManager.areaData.HasVisitedArea(condition.requiredValue))
                        {
                            conditionalValue = condition.requiredValue;
                        }
                    }
                    break;
                case ConditionType.NotKilledMonsterId:
                    {
                        if (!PlayerManager.monsterMastery.HasKilledMonster(condition.requiredValue))
                        {
                            conditionalValue = condition.requiredValue;
                        }
                    }
                    break;
                case ConditionType.RandomChance:
                    {
                        // The roll is made once per condition: Random.Range(0, 100) on ints gives
                        // 0 to 99, which is cached in oneShotEvaluation, and later calls return
                        // that same number because canEvaluate is cleared.
                        if (condition.canEvaluate)
                        {
                            conditionalValue = UnityEngine.Random.Range(0, 100);
                            condition.oneShotEvaluation = conditionalValue;
                            condition.canEvaluate = false;
                        }
                        else
                        {
                            conditionalValue = condition.oneShotEvaluation;
                        }
                    }
                    break;
                case ConditionType.ActiveComponentId:
                case ConditionType.NotActiveComponentId:
                    {
                        NodeComponent nc = Map.CurrentMap.GetNodeComponent(condition.requiredValue);
                        if (nc != null)
                        {
                            // The node's own activation conditions are re-evaluated through
                            // ConditionManager against Game.player rather than this instance.
                            bool activeCondsMet = ConditionManager.MeetsAllConditions(Game.player, nc.activationConditions);
                            if (condition.type == ConditionType.ActiveComponentId && activeCondsMet
                                || condition.type == ConditionType.NotActiveComponentId && !activeCondsMet)
                            {
                                conditionalValue = condition.requiredValue;
                            }
                        }
                    }
                    break;
                case ConditionType.QuestIdActive:
                    {
                        if (QuestManager.IsQuestActive(condition.requiredValue))
                        {
                            conditionalValue = condition.requiredValue;
                        }
                    }
                    break;
                case ConditionType.QuestIdNotActive:
                    {
                        if (!QuestManager.IsQuestActive(condition.requiredValue))
                        {
                            conditionalValue = condition.requiredValue;
                        }
                    }
                    break;
                case ConditionType.QuestIdComplete:
                    {
                        if (QuestManager.IsQuestComplete(condition.requiredValue))
                        {
                            conditionalValue = condition.requiredValue;
                        }
                    }
                    break;
                case ConditionType.QuestIdNotComplete:
                    {
                        if (!QuestManager.IsQuestComplete(condition.requiredValue))
                        {
                            conditionalValue = condition.requiredValue;
                        }
                    }
                    break;
                case ConditionType.QuestIdStepActive:
                    {
                        // requiredValue is the quest id and requiredValue2 the step id.
                        if (QuestManager.IsQuestAtStepId(condition.requiredValue, condition.requiredValue2))
                        {
                            conditionalValue = condition.requiredValue;
                        }
                    }
                    break;
                case ConditionType.QuestIdStepNotActive:
                    {
                        if (!QuestManager.IsQuestAtStepId(condition.requiredValue, condition.requiredValue2))
                        {
                            conditionalValue = condition.requiredValue;
                        }
                    }
                    break;
                case ConditionType.SessSecretIdComplete:
                    {
                        if (SessionSecretDefs.IsComplete((SessionSecretType)condition.requiredValue))
                        {
                            conditionalValue = condition.requiredValue;
                        }
                    }
                    break;
                case ConditionType.SessSecretIdNotComplete:
                    {
                        if (!SessionSecretDefs.IsComplete((SessionSecretType)condition.requiredValue))
                        {
                            conditionalValue = condition.requiredValue;
                        }
                    }
                    break;
                case ConditionType.SessSecretIdProgress:
                    {
                        conditionalValue = SessionSecretDefs.GetProgress((SessionSecretType)condition.requiredValue);
                    }
                    break;
                case ConditionType.TotalDollarsSpent:
                    {
                        conditionalValue = PlayerManager.GetTotalDollarsSpent();
                    }
                    break;
                case ConditionType.PurchasedBundleId:
                    {
                        IAPShopBundleDef bundleDef = DefManager.GetIAPShopBundleDefForId(condition.requiredValue);
                        if (bundleDef != null)
                        {
                            PurchaseData purchaseData = PlayerManager.GetPurchaseDataForIdentifier(bundleDef.identifier);
                            if (purchaseData != null)
                            {
                                conditionalValue = condition.requiredValue;
                            }
                        }
                    }
                    break;
                case ConditionType.AccountAgeInDays:
                    {
                        var age = ServerManager.GetTimeSpanFrom(PlayerManager.RegisterUnixTimestamp);
                        // The cast truncates, so 2.9 days reports as 2.
                        conditionalValue = (int)age.TotalDays;
                    }
                    break;
                case ConditionType.LevelForClass:
                    {
                        // A class given in requiredValue2 yields that class's level, or -1 if it
                        // has no instance. With -1 the highest level over every class instance is
                        // used: levels 3, 7 and 5 give 7, and no instances give -1.
                        if (condition.requiredValue2 != -1)
                        {
                            CharacterClassInst classInst = PlayerManager.GetClassInstance((CharacterClass)condition.requiredValue2);
                            if (classInst != null)
                            {
                                conditionalValue = classInst.level;
                            }
                        }
                        else
                        {
                            int highestClassLevel = -1;
                            List<CharacterClassInst> classInsts = PlayerManager.GetAllClassInstances();
                            for (int i = 0; i < classInsts.Count; i++)
                            {
                                CharacterClassInst classInst = classInsts[i];
                                highestClassLevel = Mathf.Max(highestClassLevel, classInst.level);
                            }
                            conditionalValue = highestClassLevel;
                        }

                    }
                    break;
            }

            return conditionalValue;
        }

        /// <summary>
        /// Ratios are captured before the base call because an effect that changes max Health or AP
        /// would otherwise alter the percentage. Afterwards current HP and AP are set to new max
        /// times old ratio: 50/100 HP (0.5) with +20 Health becomes 60/120.
        /// </summary>
        public override bool AddStatusEffect(StatusEffect statusEffect)
        {
            float currentHPRatio = GetHPRatio();
            float currentAPRatio = GetAPRatio();
            
            if (base.AddStatusEffect(statusEffect))
            {
                float currentHealthBonus = statusEffect.GetAttributeValue(Attrib.Health);
                float currentAPBonus = statusEffect.GetAttributeValue(Attrib.AbilityPoints);

                bool needToRefreshUi = false;

                // Only effects that carry a Health or AbilityPoints value trigger the rescale and
                // the HUD refresh.
                if (currentHealthBonus != 0)
                {
                    float maxHealthForHPRatio = GetMaxHP();
                    float ratioHealth = maxHealthForHPRatio * currentHPRatio;

                    attributes.SetBaseValue(Attrib.CurrentHealth, ratioHealth);
                    needToRefreshUi = true;
                }

                if (currentAPBonus != 0)
                {
                    float maxAPForAPRatio = GetMaxAP();
                    float ratioAP = maxAPForAPRatio * currentAPRatio;

                    attributes.SetBaseValue(Attrib.CurrentAP, ratioAP);
                    needToRefreshUi = true;
                }

                // The HUD may not exist, so the refresh is skipped when its instance is null.
                if (needToRefreshUi && ScreenHUD.instance != null)
                {
                    ScreenHUD.instance.RefreshUI(0);
                }

                // Web disables one random equipped ability or item. A roll in [0, items +
                // abilities) below the item count picks that item slot index; higher rolls pick
                // ability slot roll minus item count. Example: 2 items and 3 abilities give rolls
                // 0 to 4; a roll of 3 picks ability slot 1. If the chosen slot is empty, nothing
                // is disabled.
                if (statusEffect.type == StatusEffectType.Web)
                {
                    int numAbilities = 0;
                    int numItems = 0;

                    for (int i = 0; i < _abilities.Length; i++)
                    {
                        BattleAbility currentAbility = _abilities[i];
                        if (currentAbility != null)
                        {
                            numAbilities++;
                        }
                    }

                    for (int i = 0; i < _battleItems.Length; i++)
                    {
                        BattleItem currentBattleItem = _battleItems[i];
                        if (currentBattleItem != null)
                        {
                            numItems++;
                        }
                    }

                    if (numAbilities + numItems > 0)
                    {
                        int next = UnityEngine.Random.Range(0, numAbilities + numItems);
                        if (next >= numItems) // do ability
                        {
                            int abilityIdx = next - numItems;
                            BattleAbility currentAbility = _abilities[abilityIdx];
                            if (currentAbility != null)
                            {
                                currentAbility.WebDisable();
                            }
                        }
                        else //do item
                        {
                            BattleItem currentBattleItem = _battleItems[next];
                            if (currentBattleItem != null)
                            {
                                currentBattleItem.WebDisable();
                            }
                        }
                    }
                }
                else if (statusEffect.type == StatusEffectType.NobleCrown)
                {
                    // Both crown effects are kept in fields so the removal callback can kill them;
                    // -1 is passed to CreateGenEffect for each.
                    _nobleCrownEffect = Game.CreateGenEffect(transform.position, GenEffectType.NobleCrown, -1, transform);
                    _nobleCrownShieldEffect = Game.CreateGenEffect(transform.position, GenEffectType.NobleCrownShield, -1, transform);
                    statusEffect.OnRemoval = OnNobleCrownRemoved;
                }
                else if (statusEffect.type == StatusEffectType.DarkVigil)
                {
                    // The burst effect is not stored; removal only cleans up _darkVigilHitEffect.
                    Game.CreateGenEffect(transform.position, GenEffectType.DarkVigilBurst, -1, transform);
                    statusEffect.OnRemoval = OnDarkVigilRemoved;
                }
                else if (statusEffect.type == StatusEffectType.Empowered) {
                    Game.CreateGenEffect(transform.position, GenEffectType.SoulKeeperBg, -1, transform);
                    Game.CreateGenEffect(transform.position, GenEffectType.SoulKeeperFg, -1, transform);
                }
                
                return true;
            }

            return false;
        }

        /// <summary>
        /// Kills and clears each stored crown effect; the null checks let it run safely when an
        /// effect was never created or is already gone.
        /// </summary>
        private void OnNobleCrownRemoved()
        {
            if (_nobleCrownEffect != null)
            {
                _nobleCrownEffect.Kill();
                _nobleCrownEffect = null;
            }

            if (_nobleCrownShieldEffect != null)
            {
                _nobleCrownShieldEffect.Kill();
                _nobleCrownShieldEffect = null;
            }
        }

        private void OnDarkVigilRemoved()
        {
            if (_darkVigilHitEffect != null)
            {
                _darkVigilHitEffect.Kill();
                _darkVigilHitEffect = null;
            }
        }

        /// <summary>
        /// From the centre lane the player is pushed left or right at random; from either side lane
        /// always back to the centre. Both calls pass true to SwapLane.
        /// </summary>
        public void ForcePlayerOutOfCurrentLane()
        {
            if (currentLane == LanePosition.CenterLane)
            {
                if (Utils.Random.Bool())
                {
                    SwapLane(LanePosition.LeftLane, true);
                }
                else
                {
                    SwapLane(LanePosition.RightLane, true);
                }
            }
            else
            {
                SwapLane(LanePosition.CenterLane, true);
            }
        }

        /// <summary>
        /// With no distance to cover or no forward velocity, the player is stopped at once: full
        /// stopping force and an immediate callback. While a stop coroutine runs, further calls are
        /// ignored, including their onFullyStopped callbacks.
        /// </summary>
        public void StopWalking(float stopDist = 0.5f, System.Action onFullyStopped = null)
        {
            if (stopDist <= 0 || finalVelocity <= 0)
            {
                finalVelocity = 0f;
                _sceneStoppingForce = 1f;
                onFullyStopped?.Invoke();
                return;
            }

            if (inStopWalkingCR)
            {
                return;
            }

            StartCoroutine(StopWalkingCR(stopDist, onFullyStopped));
        }

        /// <summary>
        /// Clearing the stopping force lets movement resume; it does not stop a running
        /// StopWalkingCR.
        /// </summary>
        public void ContinueWalking()
        {
            _sceneStoppingForce = 0;
        }

        /// <summary>
        /// Raises _sceneStoppingForce from 0 toward 1 as the player covers yStopDist along y.
        /// Example: stop distance 0.5 with 0.25 covered gives a remaining ratio of 0.5 and a force
        /// of 0.5.
        /// </summary>
        private IEnumerator StopWalkingCR(float yStopDist = 1f, System.Action onFullyStopped = null)
        {
            inStopWalkingCR = true;

            // totalDist always equals yStopDist; it is the divisor for the remaining-distance
            // ratio.
            float yStopPoint = transform.position.y + yStopDist;
            float totalDist = yStopPoint - transform.position.y;
            float prevStoppingForce = _sceneStoppingForce;
            while (_sceneStoppingForce < 1f)
            {
                float yCurrent = transform.position.y;
                float currentDist = (yStopPoint - yCurrent);
                float distRatio = currentDist / totalDist;
                _sceneStoppingForce = 1f - Mathf.Clamp01(distRatio);
                
                // If the force falls, or stays at the same non-zero value because the player
                // stopped advancing, it snaps to 1 and the loop ends, so the coroutine cannot wait
                // forever on a stalled player.
                bool dontGoFaster = _sceneStoppingForce < prevStoppingForce || (_sceneStoppingForce > 0f && prevStoppingForce == _sceneStoppingForce);
                if (dontGoFaster)
                {
                    _sceneStoppingForce = 1f;
                    break;
                }
                prevStoppingForce = _sceneStoppingForce;

                // Above 0.9 the force snaps to 1, which ends the loop, so the final slowdown is
                // not dragged out.
                if (_sceneStoppingForce > 0.9f)
                {
                    _sceneStoppingForce = 1f;
                }
                else
                {
                    yield return new WaitWhile(Game.IsPaused);
                }
            }

            // The callback runs once the force reaches 1, and the guard flag is cleared after it.
            onFullyStopped.SafeInvoke();

            inStopWalkingCR = false;
        }

        /// <summary>
        /// Only one hop runs at a time: a running hop coroutine is stopped before the new one
        /// starts, so the new one takes over jumpHeight. A null alternateCurve uses the default
        /// player hop curve.
        /// </summary>
        public void Hop(float hopHeight, float hopTime, AnimationCurve alternateCurve = null)
        {
            AnimationCurve curveToUse = alternateCurve != null ? alternateCurve : Game.def.curves.playerHop;
            if (currentHopCR != null)
            {
                StopCoroutine(currentHopCR);
            }
            currentHopCR = StartCoroutine(HopCR(hopHeight, hopTime, curveToUse));
        }

        private IEnumerator HopCR(float hopHeight, float hopTime, AnimationCurve curve)
        {
            float i = 0;
            // Progress is elapsed Game.dt over hopTime clamped to [0, 1], and the height is the
            // curve value times hopHeight; a null or empty curve falls back to linear progress.
            while (i < hopTime)
            {
                i += Game.dt;
                float progress = Mathf.Clamp01(i / hopTime);
                float animVal = curve != null && curve.length > 0 ? curve.Evaluate(progress) : progress;
                jumpHeight = animVal * hopHeight;
                UpdateJumpHeight();
                yield return null;
            }
            // Height is zeroed when the hop finishes so the player ends back on the ground.
            jumpHeight = 0f;
            UpdateJumpHeight();
            currentHopCR = null;
        }

        /// <summary>
        /// Each renderer is tinted white with the given alpha, which also replaces any other colour
        /// tint on the helmet, body, armor and weapon.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            var color = new Color(1, 1, 1, alpha);
            Helmet_SpriteRenderer.color = color;
            Body_SpriteRenderer.color = color;
            Armor_SpriteRenderer.color = color;
            Weapon_SpriteRenderer.color = color;
        }

        /// <summary>
        /// These collision helpers only forward to their event handlers and do nothing when no
        /// handler is attached.
        /// </summary>
        public void FallInHole(Bounds holeBounds)
        {
            if (OnFallInHole != null)
            {
                OnFallInHole.Invoke(holeBounds);
            }
        }

        public void HitObstacle(Obstacle obstacle)
        {
            if (OnCollisionObstacle != null)
            {
                OnCollisionObstacle.Invoke(obstacle);
            }
        }

        public void HitBreakable(Breakable breakable)
        {
            if (OnCollisionBreakable != null)
            {
                OnCollisionBreakable.Invoke(breakable);
            }
        }
    }
}
