using System;

namespace CALNEVEL
{
    [Serializable]
    public class SpecialAttackDef
    {
        public int id;
        public bool isDefault;

        public float levelModifier = 1f;
        public float projectileSpread;
        public float value1;
        public float value2;

        public SpecialAttackPhase[] phases;
    }
}
