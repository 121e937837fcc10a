using System;

namespace CALNEVEL
{
    [Serializable]
    public class StatusEffectDef
    {
        public int id;
        public StatusEffectType type;
        public bool isPositive;
        public bool showInUi = true;

        public float duration;
        public float durationGrowth;
        public bool indefiniteDuration;
        public int maxStacks;
        public float effectInterval;

        public bool applyAttributesToTarget;
        public StatusEffectAttribute[] attributes;

        public bool hasDamageOverTime;
        public DamageOverTimeDef damageOverTime;

        public string LocalizedName { get { return LocalizationManager.GetText("status_effect_name_" + id); } }
        public string LocalizedDesc { get { return LocalizationManager.GetText("status_effect_desc_" + id); } }
        public string Icon { get { return "status_effect_icon_" + id; } }

        public DamageData GetDamageData(int level)
        {
            return new DamageData()
            {
                amount = damageOverTime.damageBase + (level - 1) * damageOverTime.damageGrowth,
                damageType = damageOverTime.damageType,
                attackType = AttackType.Other,
                canBeBlocked = false,
                canBeDodged = false,
                fromDot = true
            };
        }
    }
}
