/*
 * Represents a timed effect on a target. The constructor looks up the def for the type and
 * computes the level-scaled duration, attribute values and damage-over-time data. SetTarget then
 * binds a target, rescales Bleed and Acid damage by the target's max HP, and adds the raw bonuses
 * to the target's attributes. Tick counts the duration down and fires interval effects (damage, HP
 * or AP regen), and Cleanup runs the removal callback and strips the bonuses. The expected order
 * is construct, SetTarget, Tick repeatedly, then Cleanup.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CALNEVEL
{
    public class StatusEffect : IActiveEffect
    {
        public StatusEffectDef def;
        public StatusEffectType type;
        public int level;
        public object source;
        public IStatusEffect target;
        public bool fromWeaponSpecial = false;
        /// <summary>
        /// Counts down to 0 in Tick. Once it reaches 0, Tick does nothing more.
        /// </summary>
        public float currentDuration;
        public float totalDuration;
        /// <summary>
        /// A per-instance flag that pauses the countdown. Initialize resets it to false, and
        /// IsActive does not consult it.
        /// </summary>
        public bool indefiniteDuration = false;
        private DamageData _damageData;
        /// <summary>
        /// Starts at 0, so the first interval effect fires on the first Tick with a positive
        /// interval.
        /// </summary>
        private float _currentRateTimer = 0f;
        /// <summary>
        /// Stays null when the def has no attributes. GetAttributeValue then returns 0.
        /// </summary>
        private Dictionary<Attrib, float> _attributes;
        private List<RawAttributeBonus> _rawBonuses;
        private List<FinalAttributeBonus> _finalBonuses;

        public System.Action OnRemoval; // Called when the status effect is removed from target

        public StatusEffect (StatusEffectType type, object source, int level, bool fromWeaponSpecial=false)
        {
            def = DefManager.GetStatusEffect (type);
            this.type = type;
            this.source = source;
            this.level = level;
            this.fromWeaponSpecial = fromWeaponSpecial;

            Initialize(level);

        }

        /// <summary>
        /// SetCooldown overrides the def-derived duration. A later Initialize, called by
        /// ResetDurationChooseHighestLevel, recomputes the duration from the def.
        /// </summary>
        public void SetCooldown(float time)
        {
            totalDuration = time;
            currentDuration = time;
        }

        void Initialize(int inLevel)
        {
            level = inLevel;
            // Bonuses from the previous level are removed before the lists are replaced, or they
            // would stay on the target. On first construction the target is null, so nothing is
            // removed.
            RemoveAttributeModifiers();
            indefiniteDuration = false;
            _rawBonuses = new List<RawAttributeBonus>();
            _finalBonuses = new List<FinalAttributeBonus>();

            // For example, duration 5, growth 1 and level 3 give 7 seconds.
            totalDuration = def.duration + (level - 1) * def.durationGrowth;
            currentDuration = totalDuration;

            if (def.attributes.Length > 0) // Setting raw/final bonuses
            {
                if (def.applyAttributesToTarget)
                {
                    for (int i = 0; i < def.attributes.Length; i++)
                    {
                        StatusEffectAttribute attributeData = def.attributes[i];
                        // For example, baseValue 10, growthValue 2 and level 4 give 16.
                        float buffAmount = attributeData.baseValue + (level - 1) * attributeData.growthValue;

                        RawAttributeBonus bonus = new RawAttributeBonus(attributeData.attribute, buffAmount, 0.0f, false);
                        _rawBonuses.Add(bonus);
                    }
                }
                // Values are stored here whether or not they are applied as bonuses.
                // Dictionary.Add throws if the def lists the same attribute twice.
                _attributes = new Dictionary<Attrib, float>(new AttribComparer());

                // Setting attribute values list - for stuff like damage range, slow amount, and defense
                for (int i = 0; i < def.attributes.Length; i++)
                {
                    StatusEffectAttribute attributeData = def.attributes[i];
                    float buffAmount = attributeData.baseValue + (level - 1) * attributeData.growthValue;

                    _attributes.Add(attributeData.attribute, buffAmount);
                }
            }

            if (def.hasDamageOverTime == true)
            {
                _damageData = def.GetDamageData (level);
                // The damage source is the Player when the Player applied the effect, and this
                // effect otherwise.
                if (source is Player)
                {
                    _damageData.source = source;
                }
                else
                {
                    _damageData.source = this;
                }
                _damageData.isWeaponSpecial = fromWeaponSpecial;
            }
        }

        public void SetTarget(IStatusEffect target)
        {
            this.target = target;
            if(type == StatusEffectType.Bleed)
            {
                // Bleed uses the unscaled def.duration. For example, duration 6 with interval 1
                // gives 6 ticks, and damageBase 2 gives 12% total. Against 500 max HP that is 60
                // damage, or 10 per tick. This path needs hasDamageOverTime to have created
                // _damageData.
                float numberOfTicks = def.duration / def.effectInterval;
                float totalDamage = def.damageOverTime.damageBase * numberOfTicks;
                float maxHealthPercentDamage = target.GetMaxHP() * (totalDamage / 100f);
                float damagePerTick = maxHealthPercentDamage / numberOfTicks;
                _damageData.amount = damagePerTick;
            }
            else if (type == StatusEffectType.Acid)
            {
                //Acid should be imparted as a flat damage. It should NOT scale with level like for other statuses.
                float amountToDoDamage = def.damageOverTime.damageBase / 100f * target.GetMaxHP();
                _damageData.amount = amountToDoDamage;
            }
            // Bonuses are added on every call, so a repeat call without a prior removal stacks
            // them. ResetDurationChooseHighestLevel avoids this because Initialize removes the old
            // bonuses first.
            AddAttributeModifiersToTarget();
        }

        //Only used on the player to know we should remove old status effect and add the new one if it comes from weapon special
        public void ResetDurationChooseHighestLevel(StatusEffect statusEffect)
        {
            // For example, if this effect is level 5 and the new one level 3, only the timer
            // refreshes. If this effect is level 3 and the new one level 5, the effect is rebuilt
            // at level 5 and reapplied to the same target.
            if (this.level >= statusEffect.level)
            {
                currentDuration = totalDuration;
            }
            else
            {
                Initialize(statusEffect.level);
                if (target != null)
                {
                    SetTarget(target);
                }
            }
        }

        public void AddAttributeModifiersToTarget()
        {
            var targetAttributes = target.GetAttributes();
            for (int i = 0; i < _rawBonuses.Count; i++)
            {
                targetAttributes.AddRawBonus(_rawBonuses[i]);
            }

            for (int i = 0; i < _finalBonuses.Count; i++)
            {
                targetAttributes.AddFinalBonus(_finalBonuses[i]);
            }
        }

        /// <summary>
        /// An effect whose duration starts at 0 runs nothing, even if the def is indefinite.
        /// </summary>
        public void Tick(float dt)
        {
            if (currentDuration > 0)
            {
                if (def.effectInterval > 0)
                {
                    _currentRateTimer -= dt;
                    if (_currentRateTimer <= 0)
                    {
                        RunSpecificRateFunc();
                        _currentRateTimer = def.effectInterval;
                    }
                }

                bool indDur = def.indefiniteDuration || indefiniteDuration;
                bool inOutpost = Game.player.InOutpost;
                // The countdown pauses while the player is in the outpost, but only for positive
                // effects. Negative effects keep expiring there.
                bool notOOPostPosive = inOutpost == false || (inOutpost == true && def.isPositive == false);
                bool continueCountdown = !indDur && notOOPostPosive;
                // Indefinite effects keep the same remaining time forever. Others lose dt and are
                // clamped at 0.
                currentDuration -= continueCountdown ? dt : 0f;
                if (currentDuration <= 0f)
                {
                    currentDuration = 0f;
                }
            }
        }

        public void RunSpecificRateFunc()
        {

            // Damage is applied first, then any type-specific healing.
            if (_damageData != null)
            {
                target.TakeDamage (_damageData);
            }

            switch (type)
            {
                case StatusEffectType.BasiliskRegen:
                case StatusEffectType.HPRegen:
                {
                    float healValue = GetAttributeValue (Attrib.HealthRegeneration);
                    target.HealHP (healValue);
                }
                    break;
                case StatusEffectType.APRegen:
                {
                    float apValue = GetAttributeValue(Attrib.AbilityPointRegen);
                    // AP regen only applies to a Player target. Other targets get nothing.
                    if(target is Player)
                    {
                        var player = target as Player;
                        player.ModifyAP(apValue);
                    }
                }
                    break;
            }
        }

        /// <summary>
        /// The callback runs while the target is still set. The bonuses are then removed, since
        /// that also needs the target, and the references are dropped last.
        /// </summary>
        public void Cleanup()
        {
            if (OnRemoval != null)
            {
                OnRemoval ();
                OnRemoval = null; // Setting to null, so it doesn't get called more than once
            }
            RemoveAttributeModifiers ();
            target = null;
            _damageData = null;
        }

        private void RemoveAttributeModifiers()
        {
            if (target != null)
            {
                Attributes targetAttributes = target.GetAttributes();

                for (int i = 0; i < _rawBonuses.Count; i++)
                {
                    targetAttributes.RemoveRawBonus(_rawBonuses[i]);
                }
                for (int i = 0; i < _finalBonuses.Count; i++)
                {
                    targetAttributes.RemoveFinalBonus(_finalBonuses[i]);
                }

                // Current HP or AP is clamped only when this effect carries a nonzero Health or
                // AbilityPoints value.
                if (target is Player)
                {
                    var player = target as Player;
                    float hpValue = GetAttributeValue(Attrib.Health);
                    float apValue = GetAttributeValue(Attrib.AbilityPoints);
                    if (hpValue != 0)
                    {
                        player.ClampCurrentHp();
                    }
                    if (apValue != 0) {
                        player.ClampCurrentAp ();
                    }
                }
            }
        }

        public bool IsActive ()
        {
            // An effect whose def is indefinite stays active at 0 remaining time. The instance
            // flag indefiniteDuration is not checked here.
            return currentDuration > 0 || def.indefiniteDuration;
        }

        public float GetAttributeValue (Attrib attrib)
        {
            float value = 0;
            if (_attributes != null && _attributes.TryGetValue (attrib, out value))
            {
                return value;
            }
            return 0f;
        }

        /// <summary>
        /// Only attributes the def already defined can be changed. Other keys are ignored. Bonuses
        /// already on the target keep their original amounts.
        /// </summary>
        public void SetAttributeValue (Attrib attrib, float value)
        {
            if (_attributes != null && _attributes.ContainsKey (attrib))
            {
                _attributes [attrib] = value;
            }
        }


        //IActive Effect
        #region IActive
        public UIAtlas GetActiveEffectUIAtlas()
        {
            return Game.Def.uiAtlas;
        }
        public string GetActiveEffectIconName()
        {
            return def.Icon;
        }
        public string GetActiveEffectName()
        {
            return def.LocalizedName;
        }
        public string GetActiveEffectDesc()
        {
            return def.LocalizedDesc;
        }
        public string GetActiveEffectTimeLeft()
        {
            // For example, 90.5 remaining seconds become a TimeSpan of 1 minute 30.5 seconds
            // before formatting.
            System.TimeSpan time = System.TimeSpan.FromSeconds(currentDuration);
            return time.ToHMSTimeLeftString();
        }

        public bool IsActiveEffectExpired()
        {
            return !IsActive();
        }
        #endregion
    }


}
