using System;
using UnityEngine;

namespace CALNEVEL
{
	[Serializable]
	public class DamageData
	{
		public float amount;
		public float amountGrowth;
		public DamageType damageType;
		public AttackType attackType;

		public float minimumRadius;
		public float maximumRadius;

		public bool knockBack;
		public float knockbackX;
		public float knockbackY;

		public bool canBeBlocked = true;
		public bool canBeDodged = true;
		public bool willBreakBlock;
		public bool ignoresDefense;
		public bool useAbsoluteDamage;
		public bool damageCanBeReturned = true;
		public bool instantKill;
		public bool playInstantKOEffect;
		public bool playDeathAnimation = true;
		public bool shouldPauseFrame;

		[NonSerialized]
		public object source;
		[NonSerialized]
		public ToolInst toolInst;
		public bool isCriticalHit;
		public bool isWeaponSpecial;
		public bool fromPlayerWeapon;
		public bool fromDot;

		public DamageData Clone()
		{
			return (DamageData)MemberwiseClone();
		}

		// A copy whose amount has grown from level 1 to the given level.
		public DamageData GetGrowthClone(int level)
		{
			DamageData clone = Clone();
			clone.amount = amount + (Mathf.Max(1, level) - 1) * amountGrowth;
			return clone;
		}

		public DamageFontType GetInGameLabelType()
		{
			bool magical = damageType != DamageType.Physical;
			if (isCriticalHit)
			{
				return magical ? DamageFontType.MagicalCrit : DamageFontType.Critical;
			}
			return magical ? DamageFontType.Magical : DamageFontType.Normal;
		}

		public GenEffectType GetHitEffectType()
		{
			if (attackType == AttackType.Ranged)
			{
				return isCriticalHit ? GenEffectType.ProjectileHitEffectCritical : GenEffectType.ProjectileHitEffect;
			}
			return isCriticalHit ? GenEffectType.MeleeHitEffectCritical : GenEffectType.MeleeHitEffect;
		}

		// Physical hits keep the effect's own palette, the elements use the variation of their damage type.
		public int GetHitEffectPaletteVariation()
		{
			if (damageType == DamageType.Physical)
			{
				return -1;
			}
			return (int)damageType;
		}
	}
}
