using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	[Serializable]
	public class GlobalGearValues : BaseDataFile
	{
		public float minWeaponAttackTime;

		public float baseWeaponGrowth;
		public float baseArmorGrowth;
		public float baseHelmetGrowth;
		public float baseAccessoryGrowth;

		public float damageRangeMultiplier;
		public float armorDefenseRangeMultiplier;
		public float helmetDefenseRangeMultiplier;
		public float accessoryRangeMultiplier;
		public float rarityGrowth;

		public float gearUpgradeCostMult;
		public int maxGearUpgradeCount;
		public GearUpgradeDefs gearUpgradeDefs;

		public GearShopCostValues costValues;
		public GearPerkRerollCosts perkRerollCosts;
		public GearPerkTierUnlockValues[] perkUnlockValues;

		public WeaponBaseStats[] weaponStats;
		public HelmetBaseStats[] helmetStats;
		public ArmorBaseStats[] armorStats;
		public AccessoryBaseStats[] accessoryStats;

		public WeaponColliderData[] weaponColliderData;
		public AbilityColliderInfo[] abilityColliderData;
		public SuperAbilityColliderInfo[] superAbilityColliderData;

		public Attrib[] stackableAttributes;

		private Dictionary<GearSubtype, WeaponColliderData> _weaponColliders;
		private HashSet<Attrib> _stackableAttributes;

		public void Initialize()
		{
			_weaponColliders = new Dictionary<GearSubtype, WeaponColliderData>();
			for (int i = 0; i < weaponColliderData.Length; i++)
			{
				WeaponColliderData data = weaponColliderData[i];
				data.Initialize();
				_weaponColliders[data.weaponType] = data;
			}
			_stackableAttributes = new HashSet<Attrib>(stackableAttributes);
		}

		public bool IsAttributeStackable(Attrib attrib)
		{
			return _stackableAttributes.Contains(attrib);
		}

		public WeaponColliderData GetWeaponColliderData(GearSubtype subtype)
		{
			WeaponColliderData data;
			_weaponColliders.TryGetValue(subtype, out data);
			return data;
		}

		public AbilityColliderInfo GetAbilityColliderData(PlayerAnimations animation)
		{
			return Array.Find(abilityColliderData, x => x.type == animation);
		}

		public SuperAbilityColliderInfo GetSuperAbilityColliderData(PlayerSuperAnimations animation)
		{
			return Array.Find(superAbilityColliderData, x => x.type == animation);
		}

		public WeaponBaseStats GetWeaponSubtypeStats(GearSubtype subtype)
		{
			return Array.Find(weaponStats, x => x.subtype == subtype);
		}

		public HelmetBaseStats GetHelmetSubtypeStats(GearSubtype subtype)
		{
			return Array.Find(helmetStats, x => x.subtype == subtype);
		}

		public ArmorBaseStats GetArmorSubtypeStats(GearSubtype subtype)
		{
			return Array.Find(armorStats, x => x.subtype == subtype);
		}

		public AccessoryBaseStats GetAccessoryStats(GearPrimaryDisplayAttrib attribute)
		{
			return Array.Find(accessoryStats, x => x.attribute == attribute);
		}

		public GearPerkTierUnlockValues GetGearPerkUnlockValues(GearPerkUnlockTypes unlockType)
		{
			return Array.Find(perkUnlockValues, x => x.unlockingType == unlockType);
		}

		public int GetPerkRerollGemCost(Rarity rarity)
		{
			switch (rarity)
			{
				case Rarity.Basic: return perkRerollCosts.basicGemCost;
				case Rarity.Magical: return perkRerollCosts.magicalGemCost;
				case Rarity.Rare: return perkRerollCosts.rareGemCost;
				case Rarity.Mythic: return perkRerollCosts.mythicGemCost;
				case Rarity.Legendary: return perkRerollCosts.legendaryGemCost;
			}
			return 0;
		}
	}
}
