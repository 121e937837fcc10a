using System;
using UnityEngine;

namespace CALNEVEL
{
    [Serializable]
    public class UpgradeDesc
    {
        public string descToken;
        public float baseValue;
        public float growthValue;
        public bool isBonus;
        public bool isPercent;

        public string barSprite;
        public string glowBarSprite;

        float GetValue(int level)
        {
            return baseValue + growthValue * (level - 1);
        }

        public float GetRatio(int level)
        {
            float maxValue = GetValue(DefManager.MaxLevel);
            return maxValue != 0f ? Mathf.Clamp01(GetValue(level) / maxValue) : 0f;
        }

        public string GetNewAmountString(int currentLevel, out bool isBonus)
        {
            isBonus = this.isBonus;
            string amount = GetValue(currentLevel + 1).ToString("0.##") + (isPercent ? "%" : string.Empty);
            return isBonus ? "+" + amount : amount;
        }

        public string GetBarSprite()
        {
            return barSprite;
        }

        public string GetGlowBarSprite()
        {
            return glowBarSprite;
        }
    }
}
