using System;

namespace CALNEVEL
{
    // how much each point of luck adds to a chance, and the cap of that bonus
    [Serializable]
    public class LuckData
    {
        public float luckCriticalIncrease;
        public float luckCriticalCap;
        public float luckLootIncrease;
        public float luckLootCap;
        public float luckRejuvenateIncrease;
        public float luckRejuvenateCap;
        public float luckFreeItemIncrease;
        public float luckFreeItemAbilityCap;
        public float luckCopyAbilityIncrease;
        public float luckCopyAbilityCap;
        public float luckAutoAbilityIncrease;
        public float luckAutoAbilityCap;
        public float luckScavengeRareIncrease;
        public float luckScavengeRareCap;
        public float luckScavengeMythicIncrease;
        public float luckScavengeMythicCap;
        public float luckScavengeLegendaryIncrease;
        public float luckScavengeLegendaryCap;
    }
}
