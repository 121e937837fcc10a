/*
 * Serializable definition records for gear, gear sets, weapon collider frames, perk unlock values,
 * scrap, reroll costs and upgrades, plus a data file that sorts gear and gear set defs by id for
 * the def editor. GearDef turns its id, subtype, rarity and damage subtype into localization keys
 * and sprite names, and GearTypeString feeds LootIconSpriteName. WeaponColliderData must have
 * Initialize called to build its name-keyed lookup before GetAnimation is used. GearSetDef and
 * GearUpgradeDefs answer their lookups with linear scans over their serialized arrays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace CALNEVEL
{
	[Serializable]
	public class GearDefDataFile : BaseDataFile
	{
		public GearDef[] gearDefs;
		public GearSetDef[] gearSetDefs;

		public GearDefDataFile()
		{
		}

		public override void ProcessDataForDefEditor()
		{
			// Sorts both arrays in place into ascending id order; the comparer returns the
			// difference of the two ids, so a negative result puts a before b.
			Array.Sort(gearDefs, (a, b) => { return a.id - b.id; });
			Array.Sort(gearSetDefs, (a, b) => { return a.id - b.id; });
		}
	}

	[Serializable]
	public class GearPerkUpdateData
	{
		public long gearId;
		public float perk1XP;
		public float perk2XP;
		public float perk3XP;
	}

	[Serializable]
	public class GearDef
	{
		public const Int32 MALE_HAIR_DEF_ID = 200;
		public const Int32 FEMALE_HAIR_DEF_ID = 201;
		public const Int32 UNARMED_WEAPON_DEF_ID = 229;
		public const Int32 SOULKEEPER_WEAPON_DEF_ID = 18;

		public int id;
		public int baseCost = 10;
		/// <summary>
		/// -1 marks gear outside any set; FrameSpriteName switches to the set frame for any other
		/// value.
		/// </summary>
		public int gearSetId = -1;
		/// <summary>
		/// -1 means no special attack, and CanDisplaySpecialAttack tests for it before looking the
		/// def up.
		/// </summary>
		public int specialAttackId = -1;
		public bool includeInForging = true;

		public Rarity rarity;
		public GearType type;
		public GearSubtype subtype;
		public bool costsGems;

		public GearPrimaryDisplayAttrib displayAttrib;
		public int minLevel;
		public int maxLevel;
		public int perkType1 = -1;
		public int perkType2 = -1;
		public int perkType3 = -1;

		public int paletteVariation;
		public SoundFXType attackSound;
		public DamageType damageSubtype;
		public GearSpecialBlock specialBlock;
		public bool includeInGearGeneration;

		public string Name
		{
			// Localization keys are built from the numeric id, e.g. id 42 reads the key
			// gear_name_42; Description and the sprite names follow the same pattern.
			get { return LocalizationManager.GetText("gear_name_" + id); }
		}

		public string Description
		{
			get { return LocalizationManager.GetText("gear_desc_" + id); }
		}

		public string PrefabResourcePath
		{
			get { return "Prefabs/Gear"; }
		}

		public string SubtypeString
		{
			get { return LocalizationManager.GetText("ui_common_gear_subtype_" + this.subtype.ToString().ToLower()); }
		}

		public string DamageSubtypeIcon
		{
			get { return "icon_damage_subtype_" + this.damageSubtype.ToString().ToLower(); }
		}

		public string IconSpriteName
		{
			get { return "gear_icon_" + this.id; }
		}

		public string FrameSpriteName
		{
			get
			{
				// Set membership outranks rarity, so a set item of any rarity shows the same set
				// frame.
				return gearSetId != -1 ? "slot_gear_set" : this.rarity.GetRarityFrameName();
			}
		}

		public string GearTypeString
		{
			// Lowercased type name used for loot icons. Weapons, accessories and armor return
			// their subtype name, except that generic weapons become sword and generic armor
			// becomes mediumarmor. Helmets map LightArmor to lighthelmet, MediumArmor or any
			// generic subtype to mediumhelmet, and HeavyArmor to heavyhelmet. Any other gear type,
			// or a helmet with any other subtype, yields an empty string.
			get
			{
				string subtypeString = subtype.ToString();
				if (type == GearType.Weapon || type == GearType.Accessory || type == GearType.Armor)
				{
					// A subtype counts as generic when its enum name contains the text Generic, so
					// this test depends on how the enum members are named.
					bool isGeneric = subtypeString.Contains("Generic");
					string resultType = subtype.ToString().ToLower();
					if (isGeneric && type == GearType.Weapon)
						resultType = "sword";
					else if (isGeneric && type == GearType.Armor)
						resultType = GearSubtype.MediumArmor.ToString().ToLower();
					return resultType;
				}
				else if (type == GearType.Helmet)
				{
					bool isGeneric = subtypeString.Contains("Generic");
					if (subtype == GearSubtype.LightArmor)
						return GearSubtype.LightHelmet.ToString().ToLower();
					else if (subtype == GearSubtype.MediumArmor || isGeneric)
						return GearSubtype.MediumHelmet.ToString().ToLower();
					else if (subtype == GearSubtype.HeavyArmor)
						return GearSubtype.HeavyHelmet.ToString().ToLower();
				}
				return string.Empty;
			}
		}

		public string LootIconSpriteName
		{
			// An empty GearTypeString leaves only the bare prefix icon_loot_.
			get { return "icon_loot_" + this.GearTypeString; }
		}

		public string SubTypeName()
		{
			return LocalizationManager.GetText("gear_subtype_" + subtype.ToString().ToLower());
		}

		public bool CanDisplaySpecialAttack()
		{
			// The && short-circuits, so the def lookup runs only for a set id, and attacks whose
			// def is marked default are not shown.
			return specialAttackId != -1 && SpecialAttackDefs.GetDefOfId(specialAttackId).isDefault == false;
		}

		public bool HasSpecialBlock()
		{
			return !(specialBlock == GearSpecialBlock.None);
		}
	}

	[Serializable]
	public class WeaponBaseStats
	{
		public GearType type;
		public GearSubtype subtype;
		public float attackRate;
		public float range;
		public Attrib attribute;
		public float baseValue;
	}

	[Serializable]
	public class HelmetBaseStats
	{
		public GearType type;
		public GearSubtype subtype;
		public Attrib attribute;
		public float baseValue;
	}

	[Serializable]
	public class ArmorBaseStats
	{
		public GearType type;
		public GearSubtype subtype;
		public Attrib attribute;
		public float baseValue;
	}

	[Serializable]
	public class AccessoryBaseStats
	{
		public GearPrimaryDisplayAttrib attribute;
		public float baseValue;
	}

	[Serializable]
	public class GearLevelOffsets
	{
		public int levelOffset;
		public int chance;
	}

	[Serializable]
	public class GearTypeGenerationChance
	{
		public GearType gearType;
		public int chance;
	}

	[Serializable]
	public class WeaponColliderData
	{
		public GearSubtype weaponType;
		public WeaponColliderAnimation[] animations;
		//runtime
		private Dictionary<String, WeaponColliderAnimation> _animations;

		public WeaponColliderData()
		{
		}

		/// <summary>
		/// Builds the lookup keyed by each animation's enum name, and must run before GetAnimation,
		/// which dereferences the dictionary. Two entries with the same type make Dictionary.Add
		/// throw an ArgumentException.
		/// </summary>
		public void Initialize()
		{
			_animations = new Dictionary<string, WeaponColliderAnimation>();
			for (int i = 0; i < animations.Length; i++)
			{
				var item = animations[i];
				_animations.Add(item.type.ToString(), item);
			}
		}

		/// <summary>
		/// Returns null for unknown names; a key matches only the exact enum member name, including
		/// its case.
		/// </summary>
		public WeaponColliderAnimation GetAnimation(String animationName)
		{
			WeaponColliderAnimation result = null;
			if (_animations.TryGetValue(animationName, out result))
				return result;
			return null;
		}
	}

	[Serializable]
	public class WeaponColliderAnimation
	{
		public PlayerAnimations type;
		public WeaponColliderFrame[] frames;
	}

	[Serializable]
	public class AbilityColliderInfo
	{
		public PlayerAnimations type;
		public WeaponColliderFrame[] frames;
	}

	[Serializable]
	public class SuperAbilityColliderInfo
	{
		public PlayerSuperAnimations type;
		public WeaponColliderFrame[] frames;
	}

	[Serializable]
	public class WeaponColliderFrame
	{
		public float width;
		public float height;
		public float offsetX;
		public float offsetY;
		public float angle;
		public Boolean enabled = true;
	}

	[Serializable]
	public class GearPerkTierUnlockValues
	{
		public GearPerkUnlockTypes unlockingType;

		public float BasicValue;
		public float MagicValue;
		public float RareValue;
		public float MythicValue;
		public float LegendaryValue;
	}

	[Serializable]
	public class GearSetDef
	{
		#region Serialized Data

		public Int32 id;
		public GearSetBonusDef[] bonuses;

		#endregion

		#region Public Interface

		public String LocalizedName
		{
			get { return LocalizationManager.GetText("gear_set_name_" + id.ToString()); }
		}

		public String LocalizedDescription
		{
			get { return LocalizationManager.GetText("gear_set_desc_" + id.ToString()); }
		}

		/// <summary>
		/// Collects every bonus whose numGear is at most the given count, in array order. With
		/// bonuses at 2 and 4 pieces, a count of 3 returns only the 2-piece bonus, and a count of 0
		/// returns an empty list.
		/// </summary>
		public List<GearSetBonusDef> GetBonusesForGearCount(Int32 numGear)
		{
			var activeBonuses = new List<GearSetBonusDef>();
			for (int i = 0; i < this.bonuses.Length; i++)
			{
				var bonus = this.bonuses[i];
				if (bonus.numGear <= numGear)
					activeBonuses.Add(bonus);
			}
			return activeBonuses;
		}

		#endregion
	}

	[Serializable]
	public class GearSetBonusDef
	{
		#region Serialized Data

		public Int32 numGear;
		public Int32 gearPerkDefId;

		#endregion
	}

	[Serializable]
	public class GearScrapDef
	{
		public Rarity rarity;
		public int itemDefId;
		public int minAmount;
		public int maxAmount;
	}

	[Serializable]
	public class GearPerkRerollCosts
	{
		public Int32 basicGemCost;
		public Int32 magicalGemCost;
		public Int32 rareGemCost;
		public Int32 mythicGemCost;
		public Int32 legendaryGemCost;
	}

	[Serializable]
	public class GearUpgradeDef
	{
		public Rarity rarity;
		public int baseGold;
		public float growthGold;
	}

	[Serializable]
	public class GearUpgradeDefs
	{
		public int maxLevel;
		public GearUpgradeDef[] upgradeDefs;

		/// <summary>
		/// Returns the first def with a matching rarity, or null when none matches.
		/// </summary>
		public GearUpgradeDef GetUpgradeDefForRarity(Rarity rarity)
		{
			GearUpgradeDef def = null;
			for (int i = 0; i < upgradeDefs.Length; i++)
			{
				var item = upgradeDefs[i];
				if (item.rarity == rarity)
				{
					def = item;
					break;
				}
			}
			return def;
		}
	}
}
