/*
 * Wraps one equipped ability for one player. It turns the ability instance and the player's
 * attributes into effective levels, an AP cost and a cooldown, and it decides whether the ability
 * can be used and carries out each use. SetAbilityInst and SetPlayer must both run before any
 * member reads _ability or _player, and SetHudButton must run before Tick ends a cooldown or
 * WebDisable is called. Use pays the AP cost, starts the cooldown, registers the ability as the
 * player's current one and fires on-cast attribute and gear-perk effects. AbilityDone clears the
 * current ability and may roll a double cast that calls Use again for free. Targeting,
 * highlighting and cast-effect behaviour sit in virtual hooks that derived types can fill in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using CALNEVEL.Utils;
using PRIDALIN;

namespace CALNEVEL
{
    public class BattleAbility
    {
        /// <summary>
        /// Target length, in seconds, of the cast effects; PlayCastingAnimation derives the
        /// effects' speed scale from it and the clip's length.
        /// </summary>
        private const float BASE_CASTING_EFFECT_TIME = 0.9f;

        /// <summary>
        /// Null until SetAbilityInst runs; almost every member reads it.
        /// </summary>
        protected AbilityInst _ability;
        /// <summary>
        /// Null until SetPlayer runs.
        /// </summary>
        protected Player _player;

        /// <summary>
        /// How long after being used before this ability can be used again.
        /// </summary>
        public float currentCooldownTime = 0.0f;

        /// <summary>
        /// Set by EnterCastMode and cleared by ExitCastMode, which Reset also calls.
        /// </summary>
        protected bool _isInCastMode = false;

        public CmpHudButton button;

        /// <summary>
        /// True while the free repeat from AbilityDone's double-cast roll is in progress, so that
        /// repeat cannot roll a further one; the next AbilityDone call clears it.
        /// </summary>
        private bool _wasDoubleCasted;
        
        /// <summary>
        /// Foreground cast effect whose finishedCallback points back at CastingEffectFinished;
        /// CleanupCastingEffect detaches it.
        /// </summary>
        private GenEffect _castEffect = null;


        public AbilityDef AbilityDef { get { return _ability.def; } }

        /// <summary>
        /// Hands the indexed lookup to AbilityInst.GetValue together with the current stat bonus
        /// and level bonuses, so the returned value follows the player's attributes at the time of
        /// the call.
        /// </summary>
        protected float GetValue(int index)
        {
            float abilityAttributeBonus = GetAbilityAttributeBonus();
            int levelBonuses = GetLevelBonuses(_player, _ability.def);
            float value = _ability.GetValue(index, abilityAttributeBonus, levelBonuses);

            return value;
        }

        /// <summary>
        /// Remove anything that might have been created when this was equipped or made active.
        /// </summary>
        public virtual void Cleanup() { }

        /// <summary>
        /// Passes the instance's own level through the player's ClampedPowerLevelVal and adds the
        /// level bonuses after that, so the bonuses are not passed through the clamp.
        /// </summary>
        protected int AbilityLevel
        {
            get 
            {
                int levelBonuses = GetLevelBonuses(_player, _ability.def);
                return _player.ClampedPowerLevelVal(_ability.level) + levelBonuses;
            }
        }

        protected int ProjectileLevel
        {
            get
            {
                // The stat bonus is scaled and then truncated toward zero, e.g. bonus 25 with
                // factor 0.2 gives 5. AbilityLevel already includes the bonuses and goes through
                // ClampedPowerLevelVal a second time here.
                int statBuff = (int)(GetAbilityAttributeBonus() * Game.Def.abilityAttributeProjectileFactor);
                return _player.ClampedPowerLevelVal(this.AbilityLevel) + statBuff;
            }
        }

        public int StatusEffectLevel
        {
            get
            {
                // Same pattern as ProjectileLevel, with the status-effect factor.
                int statBuff = (int)(GetAbilityAttributeBonus() * Game.Def.abilityAttributeStatusEffectFactor);
                return _player.ClampedPowerLevelVal(this.AbilityLevel) + statBuff;
            }
        }

        public int BattleEffectLevel
        {
            get
            {
                // Same pattern as ProjectileLevel, with the battle-effect factor.
                int statBuff = (int)(GetAbilityAttributeBonus() * Game.Def.abilityAttributeBattleEffectFactor);
                return _player.ClampedPowerLevelVal(this.AbilityLevel) + statBuff;
            }
        }

        /// <summary>
        /// Sums whole-number level increases: the general one, then the physical one for subtype
        /// None or the elemental one plus at most one per-element one. Each attribute is truncated
        /// before it is added, so two values of 0.6 add up to 0, not 1. A subtype other than None
        /// with no matching branch gets only the general and elemental increases.
        /// </summary>
        public static int GetLevelBonuses(Player player, AbilityDef abilityDef)
        {
            int levelIncrease = 0;

            levelIncrease += (int)player.GetAttributeValue(Attrib.AbilityLevelIncrease);

            DamageType subType = abilityDef.damageSubtype;
            if (subType == DamageType.None)
            {
                levelIncrease += (int)player.GetAttributeValue(Attrib.PhysicalAbilityLevelIncrease);
            }
            else
            {
                levelIncrease += (int)player.GetAttributeValue(Attrib.ElementalAbilityLevelIncrease);
                if (subType == DamageType.Light)
                {
                    levelIncrease += (int)player.GetAttributeValue(Attrib.LightAbilityLevelIncrease);
                }
                else if (subType == DamageType.Dark)
                {
                    levelIncrease += (int)player.GetAttributeValue(Attrib.DarkAbilityLevelIncrease);
                }
                else if (subType == DamageType.Fire)
                {
                    levelIncrease += (int)player.GetAttributeValue(Attrib.FireAbilityLevelIncrease);
                }
                else if (subType == DamageType.Ice)
                {
                    levelIncrease += (int)player.GetAttributeValue(Attrib.IceAbilityLevelIncrease);
                }
                else if (subType == DamageType.Lightning)
                {
                    levelIncrease += (int)player.GetAttributeValue(Attrib.LightningAbilityLevelIncrease);
                }
                else if (subType == DamageType.Earth)
                {
                    levelIncrease += (int)player.GetAttributeValue(Attrib.EarthAbilityLevelIncrease);
                }
                else if (subType == DamageType.Poison)
                {
                    levelIncrease += (int)player.GetAttributeValue(Attrib.PoisonAbilityLevelIncrease);
                }
            }

            return levelIncrease;
        }

        /// <summary>
        /// Picks the base stat named by the def's attribute type and raises it by that stat's
        /// percentage effect increase, e.g. Dexterity 40 with a 25 percent increase gives 40 × 1.25
        /// = 50. Any other attribute type leaves both values at 0, so the bonus is 0.
        /// </summary>
        protected float GetAbilityAttributeBonus()
        {
            float value = 0.0f;
            float percentageOfBonus = 0.0f;

            AbilityDefAttributeType attributeType = _ability.def.attribute;

            if (attributeType == AbilityDefAttributeType.DEX)
            {
                value = _player.GetAttributeValue(Attrib.Dexterity);
                percentageOfBonus = _player.GetAttributeValue(Attrib.AbilityDEXEffectIncrease);
            }
            else if (attributeType == AbilityDefAttributeType.INT)
            {
                value = _player.GetAttributeValue(Attrib.Intelligence);
                percentageOfBonus = _player.GetAttributeValue(Attrib.AbilityINTEffectIncrease);
            }
            else if (attributeType == AbilityDefAttributeType.STR)
            {
                value = _player.GetAttributeValue(Attrib.Strength);
                percentageOfBonus = _player.GetAttributeValue(Attrib.AbilitySTREffectIncrease);
            }

            float bonus = value * (1.0f + percentageOfBonus / 100.0f);

            return bonus;
        }

        public void SetAbilityInst(AbilityInst inst)
        {
            _ability = inst;
        }

        public void SetPlayer(Player player)
        {
            _player = player;
        }

        /// <summary>
        /// A disable from web requests. Doesn't count as a cooldown, but still disables ability usage.
        /// </summary>
        public void WebDisable()
        {
            // Needs the HUD button to be set already.
            button.StartWebButton();
        }

        /// <summary>
        /// With Deep Thought active the cooldown is ignored, but GetApCost then doubles the cost
        /// through IsDesperationActive, so the AP check below is made against that doubled cost.
        /// </summary>
        public bool CanUse()
        {
            bool onCooldown = this.currentCooldownTime > 0.0f;

            if (_player.GetAttributeValue(Attrib.DeepThought) > 0.0f)
            {
                onCooldown = false;
            }

            return HasEnoughAP() && !onCooldown;
        }

        /// <summary>
        /// Returns a sum of percentage points, not a factor. The AP-below-half and full-health
        /// terms are read at each call, so the total can change while a cooldown is running. The
        /// damage-subtype terms follow the same branching as GetLevelBonuses.
        /// </summary>
        public static float GetCooldownDecreaseModifiers(Player player, AbilityDef abilityDef)
        {
            float cooldownDecreaseBonus = player.GetAttributeValue(Attrib.AbilityCooldownDecrease);

            if (player.GetAPRatio() < 0.50f)
            {
                float additionalBelow50percentAPBonus = player.GetAttributeValue(Attrib.AbilityCooldownDecreaseBelow50PercentAP);

                cooldownDecreaseBonus += additionalBelow50percentAPBonus;
            }

            if (player.isFullHealth)
            {
                float bonus = player.GetAttributeValue(Attrib.AbilityCooldownDecreaseAtFullHP);

                cooldownDecreaseBonus += bonus;
            }

            DamageType subType = abilityDef.damageSubtype;
            if (subType == DamageType.None)
            {
                cooldownDecreaseBonus += player.GetAttributeValue(Attrib.PhysicalAbilityCooldownDecrease);
            }
            else
            {
                cooldownDecreaseBonus += player.GetAttributeValue(Attrib.ElementalAbilityCooldownDecrease);
                if (subType == DamageType.Light)
                {
                    cooldownDecreaseBonus += player.GetAttributeValue(Attrib.LightAbilityCooldownDecrease);
                }
                else if (subType == DamageType.Dark)
                {
                    cooldownDecreaseBonus += player.GetAttributeValue(Attrib.DarkAbilityCooldownDecrease);
                }
                else if (subType == DamageType.Fire)
                {
                    cooldownDecreaseBonus += player.GetAttributeValue(Attrib.FireAbilityCooldownDecrease);
                }
                else if (subType == DamageType.Ice)
                {
                    cooldownDecreaseBonus += player.GetAttributeValue(Attrib.IceAbilityCooldownDecrease);
                }
                else if (subType == DamageType.Lightning)
                {
                    cooldownDecreaseBonus += player.GetAttributeValue(Attrib.LightningAbilityCooldownDecrease);
                }
                else if (subType == DamageType.Earth)
                {
                    cooldownDecreaseBonus += player.GetAttributeValue(Attrib.EarthAbilityCooldownDecrease);
                }
                else if (subType == DamageType.Poison)
                {
                    cooldownDecreaseBonus += player.GetAttributeValue(Attrib.PoisonAbilityCooldownDecrease);
                }
            }

            return cooldownDecreaseBonus;
        }

        /// <summary>
        /// Called once every frame when alive. Takes half or double time depending on speed status effect.
        /// </summary>
        /// <param name="deltaTime">The time passed in seconds since last frame.</param>
        public virtual void Tick(float deltaTime)
        {
            // The countdown speed grows with the decrease bonus instead of the stored time
            // shrinking, e.g. a 20 point bonus removes 1.2 seconds per second, so a 10 second
            // cooldown ends after about 8.3 seconds. When it reaches zero it is pinned at 0 and
            // the button flashes once, so the button must be set.
            if (currentCooldownTime > 0.0f)
            {
                float cooldownModifier = GetCooldownMod();

                currentCooldownTime -= deltaTime * cooldownModifier;

                if (currentCooldownTime <= 0.0f)
                {
                    currentCooldownTime = 0.0f;

                    button.PlayButtonFlashEffect();
                }
            }
        }

        public void ZeroOutCooldown()
        {
            currentCooldownTime = 0.0f;
        }

        /// <summary>
        /// Clamps at zero, so cutting more time than is left simply ends the cooldown.
        /// </summary>
        public void ReduceCooldown(float reduceTime)
        {
            currentCooldownTime -= reduceTime;
            if (currentCooldownTime < 0.0f)
            {
                currentCooldownTime = 0.0f;
            }
        }

        public string GetIconSpriteName() { return _ability.def.IconSpriteName; }

        /// <summary>
        /// Remaining time over the def's base cooldownSeconds, e.g. 3 of 12 gives 0.25. The ratio
        /// stays on the base scale because Tick applies the modifier to the countdown speed, not to
        /// the stored time.
        /// </summary>
        public float CooldownPercent()
        {
            return currentCooldownTime / this.AbilityDef.cooldownSeconds;
        }

        public bool HasEnoughAP()
        {
            return this.GetApCost() <= _player.GetCurrentAP();
        }

        public int GetApCost()
        {
            // Desperation is checked before Use calls StartCooldown, so the doubled price applies
            // only when the ability was already cooling down.
            return GetModifiedApCost(_player, _ability.def, this.IsDesperationActive());
        }

        public bool IsDesperationActive()
        {
            return currentCooldownTime > 0.0f && _player.GetAttributeValue(Attrib.DeepThought) > 0.0f; //Always do a cooldown check (on top of the Deep Thought attrib) to prevent this function from returning true with on-hit Deep Thought procs, etc.
        }

        /// <summary>
        /// A base cost of zero or less is free and skips every modifier. Otherwise, after the
        /// Enchant flat cut, all percentage cuts are summed, applied once and the result floored,
        /// e.g. base 10 with a 25 point total cut gives 7.5, floored to 7. A total cut of 100
        /// points or more, or a flat cut down to zero, still ends at the minimum of 1.
        /// </summary>
        public static int GetModifiedApCost(Player player, AbilityDef def, bool isDesperationActive = false)
        {
            if (def.abilityPoints <= 0)
            {
                return 0;
            }

            float cost = def.abilityPoints;

            //Handle Enchant as a special case since its base cost can be decreased with Perks. This isn't part of the core system because there are so many ability costs and it would be unsustainable to keep adding individual attribs for each one.
            if (def.id == 3)
            {
                int amountToDecreaseApCost = (int)player.GetAttributeValue(Attrib.DecreaseEnchantBaseApCost);
                cost -= amountToDecreaseApCost;
            }

            float costDecrease = player.GetAttributeValue(Attrib.AbilityCostDecrease);

            DamageType abilitySubType = def.damageSubtype;
            if (abilitySubType == DamageType.Dark)
            {
                float darkCostDecrease = player.GetAttributeValue(Attrib.DarkAbilityAPCostReduction);
                costDecrease += darkCostDecrease;
            }
            else if (abilitySubType == DamageType.Fire)
            {
                float fireCostDecrease = player.GetAttributeValue(Attrib.FireAbilityAPCostReduction);
                costDecrease += fireCostDecrease;
            }
            else if (abilitySubType == DamageType.Ice)
            {
                float iceCostDecrease = player.GetAttributeValue(Attrib.IceAbilityAPCostReduction);
                costDecrease += iceCostDecrease;
            }
            else if (abilitySubType == DamageType.Lightning)
            {
                float lightningCostDecrease = player.GetAttributeValue(Attrib.LightningAbilityAPCostReduction);
                costDecrease += lightningCostDecrease;
            }

            if (player.isLowHealth)
            {
                float lowHpCostDecrease = player.GetAttributeValue(Attrib.APCostReductionBelow20PercentHP);
                costDecrease += lowHpCostDecrease;
            }

            if (player.HasStatusEffect(StatusEffectType.ManaShield))
            {
                costDecrease += player.GetAttributeValue(Attrib.PreserveShieldApReductionPercent);
            }

            float percentage = 1.0f - costDecrease / 100.0f;
            float cost2 = cost * percentage;
            int flooredCost = (int)Mathf.Max(1f, Mathf.Floor(cost2)); //Always cost at least 1 AP so we never accidentally give abilities away for free.

            // Doubling comes after the floor and the minimum, so under desperation the cost is at
            // least 2; e.g. the 7 above becomes 14.
            if (isDesperationActive)
            {
                flooredCost *= 2;
            }

            return flooredCost;
        }

        /// <summary>
        /// Divides the base by 1 plus the bonus as a fraction and rounds to the nearest whole
        /// second, e.g. 10 seconds with a 25 point bonus gives 8. This matches the total time that
        /// Tick's faster countdown takes.
        /// </summary>
        public static int GetModifiedCooldownTime(Player player, AbilityDef abilityDef)
        {
            float baseCooldown = abilityDef.cooldownSeconds;
            float cooldownDecreaseBonus = GetCooldownDecreaseModifiers(player, abilityDef);

            int moddedCooldown = Mathf.RoundToInt(baseCooldown / (1.0f + cooldownDecreaseBonus / 100.0f));

            return Mathf.Max(0, moddedCooldown);
        }

        /// <summary>
        /// Recomputed on every Tick, so a change in AP ratio or health changes the countdown speed
        /// partway through a cooldown.
        /// </summary>
        public float GetCooldownMod()
        {
            float cooldownDecreaseBonus = GetCooldownDecreaseModifiers(_player, _ability.def);
            float cooldownModifier = 1.0f + cooldownDecreaseBonus / 100.0f;
            return cooldownModifier;
        }

        /// <summary>
        /// Stores the unmodified base time; the decrease bonus acts only through the countdown
        /// speed in Tick. For ability id 8 a flat reduction is taken off first. If that reduction
        /// is larger than the base, the stored value goes negative, which IsOnCooldown and CanUse
        /// treat as ready and Tick leaves alone.
        /// </summary>
        void StartCooldown()
        {
            this.currentCooldownTime = _ability.def.cooldownSeconds;

            if(this.AbilityDef.id == 8)
            {
                currentCooldownTime -= _player.GetAttributeValue(Attrib.DecCDOfMightySwing);
            }

            if (Game.DebugMode && ScreenDebug.cooldownsOff)
            {
                this.currentCooldownTime = 0.0f;
            }
        }

        public bool IsOnCooldown()
        {
            return this.currentCooldownTime > 0.0f;
        }

        public bool IsInCastMode()
        {
            return _isInCastMode;
        }

        /// <summary>
        /// Sets the flag before calling the highlight hook, so an override of HighlightTargets
        /// already sees cast mode as on.
        /// </summary>
        public void EnterCastMode() 
        {
            _isInCastMode = true;
            HighlightTargets();
        }

        public virtual void HighlightTargets()
        {
        }

        public virtual void UnhighlightTargets()
        {
        }

        /// <summary>
        /// Clears the flag and then lets the override remove any highlights it added.
        /// </summary>
        public void ExitCastMode()
        {
            _isInCastMode = false;
            UnhighlightTargets();
        }

        public void SetHudButton(CmpHudButton button)
        {
            this.button = button;
        }

        /// <summary>
        /// Clears the player's current ability first. A non-targetable ability that is not already
        /// a repeat then rolls DoubleCastAbilityChance. On success it calls Use(true): the repeat
        /// costs no AP and is not added to the usage count, but it restarts the cooldown and fires
        /// all on-cast effects again. The early return keeps _wasDoubleCasted true so the repeat
        /// cannot chain.
        /// </summary>
        public void AbilityDone()
        {
            _player.SetCurrentAbility(null);

            if (!_wasDoubleCasted && !IsTargetable())
            {
                var chance = _player.GetAttributeValue(Attrib.DoubleCastAbilityChance);

                if (CALNEVEL.Utils.Random.PassesRandomRoll(chance))
                {
                    Game.AddDebugMessage("DoubleCastAbilityChance");
                    _wasDoubleCasted = true;
                    this.Use(true);
                    return;
                }
            }

            // Reached only when no double cast was started, which ends any repeat in progress.
            _wasDoubleCasted = false;
        }

        /// <summary>
        /// While the super is active, no animation or effect is created and CastingEffectFinished
        /// runs at once. Otherwise the effects are sped up so they last the target time whatever
        /// the clip's length, e.g. a 1.8 second clip gives a scale of 0.5.
        /// </summary>
        protected void PlayCastingAnimation(string animationName, CastingAnimationType type)
        {
            if (_player.IsSuperActive())
            {
                CastingEffectFinished();
                return;
            }


            TinyAnimationClip clip = _player.PlayAnimation(animationName, false, 1f);
            float castEffectSpeedScale = BASE_CASTING_EFFECT_TIME / clip.TotalTime;

            Game.CreateGenEffect(_player.transform.position, GenEffectType.GenericCastBG, (int)type, _player.transform, castEffectSpeedScale);

            // this effect should be on top of the player and the bg effect, so we create the effect last
            _castEffect = Game.CreateGenEffect(_player.transform.position, GenEffectType.GenericCastFG, (int)type, _player.transform, castEffectSpeedScale);
            // Only the foreground effect reports back, so CastingEffectFinished runs once for each
            // cast.
            _castEffect.finishedCallback = CastingEffectFinished;   
        }

        /// <summary>
        /// The base version only detaches the stored effect; overrides can continue the ability
        /// from here.
        /// </summary>
        protected virtual void CastingEffectFinished()
        {
            CleanupCastingEffect();
        }

        /// <summary>
        /// Meant as a try catch for exiting during ability animation for Cast Delay
        /// </summary>
        public virtual bool IsTargetable()
        {
            return false;
        }

        /// <summary>
        /// Uses the ability.
        /// </summary>
        public virtual void Use(bool freeCast = false)
        {
            Audio.PlaySounds(AbilityDef.useSounds);
            Audio.PlaySequence(this.AbilityDef.soundSequence);

            int apCost = GetApCost();

            this.StartCooldown();

            // Registered before the on-cast effects below run; AbilityDone clears it again.
            _player.SetCurrentAbility(this); 

            // Free casts skip only the AP payment and the usage count; the cooldown and the
            // on-cast effects still apply.
            if (!freeCast)
            {
                _player.ModifyAP(-apCost);
            }

            _player.FlashForItemOrAbilityUse();

            float increaseEquippedAbilitiesUsesValue = _player.GetAttributeValue(Attrib.ReduceOtherAbilityCooldownsValue);
            if (increaseEquippedAbilitiesUsesValue > 0.0f)
            {
                // Passes this ability so the player can apply the reduction to its other
                // abilities.
                _player.ReduceOtherAbilitiesCooldown(this, increaseEquippedAbilitiesUsesValue);
            }

            CharacterClassInst currentClassInst = PlayerManager.CurrentClassInst;

            //See if any of the equipped gear has a used ability execute effect
            for (int i = 0; i < Game.instance.currentGear.Count; i++)
            {
                GearInstance inst = Game.instance.currentGear[i];
                // Only gear equipped on the current class gets its perks' cast handlers run.
                if (inst.IsEquipped(currentClassInst))
                {
                    var perks = inst.perkDefs;
                    for (int j = 0; j < perks.Count; j++)
                    {
                        GearPerkDef perk = perks[j];
                        perk.HandleTimedAbilityCastExecution(inst);
                    }
                }
            }

            if (_player.GetAttributeValue(Attrib.StrStatusOnAbilityCast) > 0.0f)
            {
                _player.AddStatusEffect(new StatusEffect(StatusEffectType.StrUp, null, _player.GetLevel()));
            }

            if (_player.GetAttributeValue(Attrib.BlockOnCast) > 0.0f)
            {
                _player.Block(true);
            }

            float inspirationRank = _player.GetAttributeValue(Attrib.Inspiration);

            if (inspirationRank > 0.0f)
            {
                StatusEffect statusEffect = new StatusEffect(StatusEffectType.IntUp, null, _player.GetLevel(), false);
                _player.AddStatusEffect(statusEffect);
            }

            // Runs only when the player's timer has run out and the attribute is active. It picks
            // up to the configured number of distinct random on-screen monsters and gives each a
            // chain-damage status.
            if (_player.theAbsoluteEffectTimer <= 0 && _player.GetAttributeValue(Attrib.TheAbsoluteEffect) > 0)
            {
                // Copied so that removing chosen monsters does not change the shared on-screen
                // list, and so no monster is picked twice.
                List<Monster> onscreenMonsters = new List<Monster>(ActorFactory.currentOnScreenMonsters);

                int numTargets = Mathf.Min(onscreenMonsters.Count, Game.Def.gearPerkTimers.theAbsoluteEffectNumRandomEnemies);
                if (numTargets > 0)
                {
                    for (int i = 0; i < numTargets; i++)
                    {
                        int randomIndex = UnityEngine.Random.Range(0, onscreenMonsters.Count);
                        Monster chosenTarget = onscreenMonsters[randomIndex];

                        onscreenMonsters.RemoveAt(randomIndex);

                        int level = _player.GetLevelForAttribEffect(Attrib.TheAbsoluteEffect);
                        StatusEffect chainDamageEff = new StatusEffect(StatusEffectType.ChainDamage, _player, level);

                        chosenTarget.AddStatusEffect(chainDamageEff);
                    }

                    // The timer restarts only if at least one target was hit, so with no monsters
                    // on screen the effect stays ready for the next cast.
                    _player.theAbsoluteEffectTimer = Game.Def.gearPerkTimers.theAbsolultedEffectCooldown;
                }
            }

            // Stats, achievements and the super attack animation apply only when this ability
            // belongs to Game.player.
            if (_player == Game.player)
            {
                PlayerStatManager.IncrementStat(PlayerStat.UseAbilities);
                PlayerManager.playerAchievements.ModProgress(Achieve.Talented, 1);

                if (_player.IsSuperActive())
                {
                    if (PlayerManager.CurrentCharacterClass == CharacterClass.Mage)
                    {
                        _player.PlaySuperAnimation("ANIM_ATTACK");
                    }
                }

                if (!freeCast)
                {
                    PlayerManager.IncreaseUsageCount(UsageType.Abilities, this.AbilityDef.id);
                }
            }
        }

        /// <summary>
        /// Detaches the callback so that when the effect finishes later it no longer calls
        /// CastingEffectFinished; the effect itself is not killed here.
        /// </summary>
        private void CleanupCastingEffect()
        {
            if (this._castEffect != null)
            {
                this._castEffect.finishedCallback = null;
                this._castEffect = null;
            }
        }

        /// <summary>
        /// Detaches the cast effect, leaves cast mode, drops any pending double-cast state and then
        /// lets the override of Cleanup remove what it created.
        /// </summary>
        public void Reset()
        {
            CleanupCastingEffect();
            this.ExitCastMode();
            this._wasDoubleCasted = false;

            this.Cleanup();
        }

        public virtual void UseTargetted(Vector3 worldPosition)
        {
        }

        public virtual void EnableAbility()
        {

        }

        public virtual void DisableAbility()
        {

        }

    }
}
