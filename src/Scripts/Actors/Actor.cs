using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	public abstract class Actor : MonoBehaviour, IStatusEffect
	{
		// StatusEffectType values run from 0 to this count - 1.
		const int STATUS_EFFECT_TYPE_COUNT = 116;

		protected Transform _transform;

		Dictionary<StatusEffectType, List<StatusEffect>> _statusEffects;
		readonly List<StatusEffect> _expiredStatusEffects = new List<StatusEffect>();

		// The types of the positive status effects currently on this actor.
		protected List<StatusEffectType> curPositiveStatEffectTypes = new List<StatusEffectType>();

		public event Action<Actor> OnStatusEffectsChanged;

		public abstract bool TakeDamage(DamageData damageData, Action onBlocked = null);

		public abstract void HealHP(float amount, bool playEffect = true);

		public abstract float GetMaxHP();

		public abstract Attributes GetAttributes();

		public abstract float GetAttributeValue(Attrib attribute);

		public abstract void PlayStatusEffectPaletteAnim(StatusEffect statusEffect);

		protected void CacheTransform()
		{
			_transform = transform;
		}

		public virtual void Tick(float dt)
		{
			if (_statusEffects == null)
			{
				return;
			}

			for (int type = 0; type < STATUS_EFFECT_TYPE_COUNT; type++)
			{
				List<StatusEffect> effects = _statusEffects[(StatusEffectType)type];
				for (int i = 0; i < effects.Count; i++)
				{
					StatusEffect statusEffect = effects[i];
					if (statusEffect.target == null)
					{
						continue;
					}
					statusEffect.Tick(dt);
					if (!statusEffect.IsActive())
					{
						_expiredStatusEffects.Add(statusEffect);
					}
				}
			}

			if (_expiredStatusEffects.Count == 0)
			{
				return;
			}

			for (int i = 0; i < _expiredStatusEffects.Count; i++)
			{
				RemoveStatusEffect(_expiredStatusEffects[i]);
			}
			_expiredStatusEffects.Clear();
			StatusEffectsChanged();
		}

		#region Status effects

		protected void InitializeStatusEffects()
		{
			_statusEffects = new Dictionary<StatusEffectType, List<StatusEffect>>();
			for (int i = 0; i < STATUS_EFFECT_TYPE_COUNT; i++)
			{
				_statusEffects.Add((StatusEffectType)i, new List<StatusEffect>());
			}
			curPositiveStatEffectTypes.Clear();
		}

		public virtual bool AddStatusEffect(StatusEffect statusEffect)
		{
			if (statusEffect == null || statusEffect.def == null || GetAttributeValue(Attrib.CurrentHealth) <= 0)
			{
				return false;
			}

			List<StatusEffect> effects = GetStatusEffectsOfType(statusEffect.type);

			// A weapon special renews its own effect instead of stacking another one.
			if (statusEffect.fromWeaponSpecial && this is Player)
			{
				for (int i = 0; i < effects.Count; i++)
				{
					if (effects[i].fromWeaponSpecial)
					{
						effects[i].ResetDurationChooseHighestLevel(statusEffect);
						StatusEffectsChanged();
						return false;
					}
				}
			}

			if (statusEffect.def.maxStacks > 0 && effects.Count >= statusEffect.def.maxStacks)
			{
				StatusEffect shortest = effects[0];
				for (int i = 1; i < effects.Count; i++)
				{
					if (effects[i].currentDuration < shortest.currentDuration)
					{
						shortest = effects[i];
					}
				}
				shortest.ResetDurationChooseHighestLevel(statusEffect);
				StatusEffectsChanged();
				return false;
			}

			effects.Add(statusEffect);
			statusEffect.SetTarget(this);

			if (statusEffect.def.isPositive && !curPositiveStatEffectTypes.Contains(statusEffect.type))
			{
				curPositiveStatEffectTypes.Add(statusEffect.type);
			}

			PlayStatusEffectPaletteAnim(statusEffect);
			StatusEffectsChanged();
			return true;
		}

		public bool HasStatusEffect(StatusEffectType type)
		{
			return GetStatusEffectsOfType(type).Count > 0;
		}

		public List<StatusEffect> GetStatusEffectsOfType(StatusEffectType type)
		{
			if (_statusEffects == null)
			{
				InitializeStatusEffects();
			}

			List<StatusEffect> effects;
			if (!_statusEffects.TryGetValue(type, out effects))
			{
				effects = new List<StatusEffect>();
				_statusEffects.Add(type, effects);
			}
			return effects;
		}

		// Removes the given number of effects of the type, oldest first (all of them when count is negative).
		public void RemoveStatusEffectType(StatusEffectType type, int count = -1)
		{
			List<StatusEffect> effects = GetStatusEffectsOfType(type);
			if (effects.Count == 0 || count == 0)
			{
				return;
			}

			int toRemove = count < 0 ? effects.Count : Mathf.Min(count, effects.Count);
			for (int i = 0; i < toRemove; i++)
			{
				RemoveStatusEffect(effects[0]);
			}
			StatusEffectsChanged();
		}

		public void RemoveAllStatusEffects()
		{
			ClearStatusEffects();
			StatusEffectsChanged();
		}

		// Removes every status effect without telling the listeners (used when the actor is reset).
		protected void ClearStatusEffects()
		{
			if (_statusEffects == null)
			{
				return;
			}

			foreach (List<StatusEffect> effects in _statusEffects.Values)
			{
				while (effects.Count > 0)
				{
					RemoveStatusEffect(effects[effects.Count - 1]);
				}
			}
		}

		protected void RemoveStatusEffect(StatusEffect statusEffect)
		{
			List<StatusEffect> effects = GetStatusEffectsOfType(statusEffect.type);
			if (!effects.Remove(statusEffect))
			{
				return;
			}
			statusEffect.Cleanup();

			if (effects.Count == 0)
			{
				curPositiveStatEffectTypes.Remove(statusEffect.type);
			}
		}

		protected Dictionary<StatusEffectType, List<StatusEffect>> AllStatusEffects
		{
			get
			{
				if (_statusEffects == null)
				{
					InitializeStatusEffects();
				}
				return _statusEffects;
			}
		}

		protected void StatusEffectsChanged()
		{
			if (OnStatusEffectsChanged != null)
			{
				OnStatusEffectsChanged(this);
			}
		}

		#endregion

		#region Damage

		// Percent modifier (e.g. 25 = 25% more) of the damage this actor receives of the given damage type.
		public float GetReceiveDamageTypePercentModifiers(DamageData damageData)
		{
			switch (damageData.damageType)
			{
				case DamageType.Physical: return GetAttributeValue(Attrib.ReceivePhysicalDamageModifier);
				case DamageType.Magical: return GetAttributeValue(Attrib.ReceiveMagicalDamageModifier);
				case DamageType.Light: return GetAttributeValue(Attrib.ReceiveLightDamageModifier);
				case DamageType.Dark: return GetAttributeValue(Attrib.ReceiveDarkDamageModifier);
				case DamageType.Fire: return GetAttributeValue(Attrib.ReceiveFireDamageModifier);
				case DamageType.Ice: return GetAttributeValue(Attrib.ReceiveIceDamageModifier);
				case DamageType.Lightning: return GetAttributeValue(Attrib.ReceiveLightningDamageModifier);
				case DamageType.Earth: return GetAttributeValue(Attrib.ReceiveEarthDamageModifier);
				case DamageType.Poison: return GetAttributeValue(Attrib.ReceivePoisonDamageModifier);
				case DamageType.Bleed: return GetAttributeValue(Attrib.ReceiveBleedDamageModifier);
			}
			return 0f;
		}

		// Damage left after the target's defence (physical) or magic defence (every other type) and the
		// damage modifier (0 = unchanged, -1 = immune).
		public static float DamageCalculation(DamageData damageData, float defense, float magicDefense, float damageModifier)
		{
			float damage = damageData.amount;
			if (damageData.useAbsoluteDamage)
			{
				return Mathf.Max(0f, damage);
			}

			if (!damageData.ignoresDefense)
			{
				float targetDefense = damageData.damageType == DamageType.Physical ? defense : magicDefense;
				damage *= 100f / (100f + Mathf.Max(0f, targetDefense));
			}

			damage *= 1f + damageModifier;
			return Mathf.Max(0f, damage);
		}

		#endregion
	}
}
