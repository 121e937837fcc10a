using System;
using System.Collections.Generic;

namespace CALNEVEL
{
    [Serializable]
    public class AbilityDef
    {
        public int id;
        public bool disabled;

        public float abilityPoints;
        public int cooldownSeconds;
        public DamageType damageSubtype;
        public AbilityDefAttributeType attribute;
        public AbilityValueDef[] values;

        public List<DelayedSoundFX> useSounds;
        public SoundSequenceType soundSequence;

        public string LocalizedName { get { return LocalizationManager.GetText("ability_name_" + id); } }
        public string IconSpriteName { get { return "ability_icon_" + id; } }
    }
}
