using System;
using UnityEngine;

namespace CALNEVEL
{
    [Serializable]
    public class MonsterSpecialData
    {
        public float specialChance;
        public float specialHpThreshhold = 100f;
        public float cooldown;
        public float cycleTime;

        public float damageMod = 1f;
        public DamageType damageType = DamageType.Physical;

        public StatusEffectType statusEffectType = StatusEffectType.None;
        public int statusEffectLevel = 1;

        public Vector2 mainPosition;
        public Vector2 offset1;
    }
}
