using System;
using System.Collections.Generic;

namespace CALNEVEL
{
    [Serializable]
    public class UpgradeDef
    {
        public UpgradeLevelDef[] levels;
        public UpgradeDesc[] descriptions;

        private Dictionary<int, UpgradeLevelDef> _levelLookup;

        public void Init()
        {
            _levelLookup = new Dictionary<int, UpgradeLevelDef>();
            for (int i = 0; i < levels.Length; i++)
            {
                _levelLookup[levels[i].level] = levels[i];
            }
        }

        // the requirements to go from currentLevel to the next one
        UpgradeLevelDef GetLevelDef(int currentLevel)
        {
            UpgradeLevelDef def;
            _levelLookup.TryGetValue(currentLevel, out def);
            return def;
        }

        public void GetCurrencyAndCost(int currentLevel, out CurrencyType currencyType, out int cost)
        {
            UpgradeLevelDef def = GetLevelDef(currentLevel);
            currencyType = def != null ? def.currencyType : CurrencyType.None;
            cost = def != null ? def.cost : 0;
        }

        public bool CanUpgrade(int currentLevel)
        {
            UpgradeLevelDef def = GetLevelDef(currentLevel);
            return def != null && Game.player.GetLevel() >= def.requiredPlayerLevel;
        }

        public bool HasEnoughCurrency(int currentLevel)
        {
            CurrencyType currencyType;
            int cost;
            GetCurrencyAndCost(currentLevel, out currencyType, out cost);
            if (currencyType == CurrencyType.Gem)
            {
                return PlayerManager.Gems >= cost;
            }
            if (currencyType == CurrencyType.Gold)
            {
                return PlayerManager.Gold >= cost;
            }
            return false;
        }

        public bool HasEnoughMaterials(int currentLevel, out List<ItemIdCountPair> missingMaterials)
        {
            missingMaterials = new List<ItemIdCountPair>();
            UpgradeLevelDef def = GetLevelDef(currentLevel);
            if (def != null && def.materials != null)
            {
                for (int i = 0; i < def.materials.Length; i++)
                {
                    ItemIdCountPair material = def.materials[i];
                    if (!PlayerManager.HasItemCount(material.itemDefId, material.count))
                    {
                        missingMaterials.Add(material);
                    }
                }
            }
            return missingMaterials.Count == 0;
        }

        public void GetCurrentRequirements(int currentLevel, out List<ItemIdCountPair> requirements, out List<ItemIdCountPair> missingMaterials, out List<UpgradeDesc> upgradeDescs)
        {
            UpgradeLevelDef def = GetLevelDef(currentLevel);
            requirements = def != null && def.materials != null ? new List<ItemIdCountPair>(def.materials) : new List<ItemIdCountPair>();
            HasEnoughMaterials(currentLevel, out missingMaterials);
            upgradeDescs = new List<UpgradeDesc>(descriptions);
        }

        public void RemoveCurrentMaterials(int currentLevel)
        {
            UpgradeLevelDef def = GetLevelDef(currentLevel);
            if (def != null && def.materials != null)
            {
                for (int i = 0; i < def.materials.Length; i++)
                {
                    PlayerManager.RemoveItemAmount(def.materials[i]);
                }
            }
        }
    }
}
