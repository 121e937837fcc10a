/*
 * Wraps an equipped item instance for one player in battle. It tracks the item's cooldown, runs
 * the common use flow, and offers HP, AP and elixir scaling helpers that the numbered subclasses
 * call from their UseItem overrides. SetPlayer must be called before UseItem or Tick, because both
 * read player attributes. SetSharedCooldownTime starts the cooldown only for a matching shared
 * cooldown type, and Tick counts it down. Static helpers load item prefabs and spawn pooled bombs.
 */
using System;
using UnityEngine;


namespace CALNEVEL
{
	public class BattleItem
	{
		protected ItemInst _itemInst;
		protected Player _player;
		protected bool _isInCastMode = false;
		/// <summary>
		/// Seconds left before the item is ready; 0 means ready, and both Tick and ReduceCooldown
		/// clamp it at 0.
		/// </summary>
		protected float _cooldown;

		public CmpHudButton button;

		public BattleItem(ItemInst itemInst)
		{
			_itemInst = itemInst;
		}

		public ItemDef ItemDef
		{
			get { return _itemInst.Def; }
		}

		//----------------------------------------------------------------------
		// Static funcs
		//----------------------------------------------------------------------
		public static GameObject GetBattleItemPrefab(BattleItemType itemType)
		{
			// The path is built from the enum name, so prefab assets must be named after their
			// BattleItemType values.
			return Game.LoadRes<GameObject>("Prefabs/BattleItems/" + itemType);
		}

		public void SetPlayer(Player player)
		{
			_player = player;
		}

		public bool CanUse()
		{
			// Requires a held instance, at least one equipped copy and a cooldown of exactly 0.
			// Tick and ReduceCooldown snap the cooldown to 0 so this check can pass.
			return (_itemInst != null && _itemInst.equippedCount > 0 && _cooldown == 0);
		}

		public string GetIconSpriteName()
		{
			return _itemInst.Def.IconSpriteName;
		}

		public bool IsInCastMode()
		{
			return _isInCastMode;
		}

		public void EnterCastMode()
		{
			_isInCastMode = true;
		}

		public void ExitCastMode()
		{
			_isInCastMode = false;
		}

		public int GetItemCount()
		{
			return _itemInst.equippedCount;
		}

		/// <summary>
		/// Ignored unless the cooldown type matches and no cooldown is running, so this call never
		/// changes a running timer. The time is capped at this item's own cooldownSeconds, and
		/// potions are shortened by DecreasePotionCooldown percent: 10 s with a bonus of 20 gives 8
		/// s.
		/// </summary>
		public void SetSharedCooldownTime(ItemSharedCooldownType cooldownType, float cooldown)
		{
			if (cooldownType == _itemInst.Def.sharedCooldownType)
			{
				if (_cooldown == 0)
				{
					float timeToUse = Mathf.Min(_itemInst.Def.cooldownSeconds, cooldown);
					float cooldownModifier = 0;

					if (_itemInst.Def.subtype == ItemSubtype.Potion)
					{
						float cooldownModifierBonusPercent = _player.GetAttributeValue(Attrib.DecreasePotionCooldown);
						cooldownModifier += cooldownModifierBonusPercent;
					}

					_cooldown = timeToUse * (1 - cooldownModifier / 100f);
				}
			}
		}

		public void ReduceCurrentCooldownByPercentOfBaseCooldown( float percent )
		{
			// percent is a fraction of the base cooldown: 0.25 of a 10 s cooldown removes 2.5 s.
			float amountToReduce = _itemInst.Def.cooldownSeconds * percent;
			ReduceCooldown( amountToReduce );
		}

		public void ReduceCooldown( float amount )
		{

			_cooldown -= amount;

			if ( _cooldown < 0f )
				_cooldown = 0f;
		}

		public void SetHudButton(CmpHudButton button)
		{
			this.button = button;
		}

		/// <summary>
		/// Fraction of the base cooldown still left: 4 s remaining of 10 gives 0.4.
		/// </summary>
		public float CooldownPercent( )
		{
			return _cooldown / _itemInst.Def.cooldownSeconds;
		}

		public bool IsOnCooldown()
		{
			return _cooldown > 0f;
		}

		/// <summary>
		/// Requires a HUD button set through SetHudButton.
		/// </summary>
		public void WebDisable()
		{
			button.StartWebButton();
		}

		/// <summary>
		/// Plays sounds and may clear a random negative status on HP potions. For a normal use it
		/// then records stats, decides whether to consume the item, starts the shared cooldown and
		/// may queue an extra throw.
		/// </summary>
		public virtual void UseItem(bool freeUse = false)
		{
			Audio.PlaySounds(_itemInst.Def.useSounds);
			Audio.PlaySequence(_itemInst.Def.soundSequence);

			// PP - Remove random negative status effect
			if (this.ItemDef.sharedCooldownType == ItemSharedCooldownType.HPPotion &&
				CALNEVEL.Utils.Random.PassesRandomRoll((int)_player.GetAttributeValue(Attrib.RmNegStatEffectOnHPPotUsePerc)))
				_player.RemoveRandomNegativeStatusEffect();

			// A free use stops here, so it is not consumed, is not counted in stats and starts no
			// cooldown.
			if (freeUse)
				return;

			// PP increase stats
			if (_player == Game.player)
			{
				// Stats, achievements and usage counts are recorded only when this item belongs to
				// the main game player.
				if (PlayerManager.Gold < 1000)
				{
					PlayerStatManager.IncrementStat(PlayerStat.UseBattleItemsWithLessThan1000Gold);
				}

				if (_player.isLowHealth)
				{
					PlayerStatManager.IncrementStat(PlayerStat.UseBattleItemsAtLowHp);
				}

				if (this.ItemDef.sharedCooldownType == ItemSharedCooldownType.HPPotion && _player.isFullHealth)
				{
					PlayerStatManager.IncrementStat(PlayerStat.UseHpPotionWhileAtFullHealth);
				}

				PlayerStatManager.IncrementStat(PlayerStat.UseBattleItems);

				PlayerManager.playerAchievements.ModProgress(Achieve.Resourceful, 1);
				PlayerManager.IncreaseUsageCount(UsageType.Items, _itemInst.itemDefId, 1);
			}

			bool consumeUsedItem = true;
			// Percent chances are summed before a single roll, truncated to int: 10 from the base
			// attribute plus 15 while gold is under 1000 gives a roll at 25.
			float dontConsumeChance = _player.GetAttributeValue(Attrib.DontConsumeBattleItemOnUseChance);
			if (PlayerManager.Gold < 1000)
			{
				dontConsumeChance += _player.GetAttributeValue(Attrib.PPFrequentItemerFreeItemChance);
			}

			if (CALNEVEL.Utils.Random.PassesRandomRoll((int)dontConsumeChance))
			{
				// Restock!
				Game.AddDebugMessage("DontConsumeBattleItemOnUseChance");
				consumeUsedItem = false;
			}

			// PP - chance to not consume HP Potions if Quench Thirst is active
			if (this.ItemDef.sharedCooldownType == ItemSharedCooldownType.HPPotion && _player.HasStatusEffect(StatusEffectType.QuenchThirst))
			{
				// A second, independent roll can also spare an HP potion while Quench Thirst is
				// active; if either roll passes, the item is not consumed.
				int quenchChance = (int)_player.GetAttributeValue(Attrib.QuenchThirstDontConsumeHPPotionChance);
				if (CALNEVEL.Utils.Random.PassesRandomRoll(quenchChance))
				{
					consumeUsedItem = false;
					Game.AddDebugMessage("Restock", true);
				}
			}

			if ( consumeUsedItem )
			{
				// Both the owned count and the equipped count drop by one.
				_itemInst.count -= 1;
				_itemInst.equippedCount -= 1;
				_player.UseItem(this.ItemDef.id);
			}

			// The cooldown starts even when the item was not consumed.
			_player.SetBattleItemCooldownForType(_itemInst.Def.sharedCooldownType, _itemInst.Def.cooldownSeconds, _itemInst);
			_player.FlashForItemOrAbilityUse();

			// The extra use is queued 0.2 s later as a free use, which returns before reaching
			// this point, so it cannot chain another throw.
			if (!freeUse && this.ItemDef.subtype == ItemSubtype.Throw)
			{
				// PP - Throw item twice chance
				int throwTwiceChance = (int)_player.GetAttributeValue(Attrib.ThrowAdditionalItemChance);
				if (CALNEVEL.Utils.Random.PassesRandomRoll(throwTwiceChance))
				{
					Game.AddDebugMessage("ThrowAdditionalItemChance", true);
					Game.DelayedFunction(()=> { UseItem(true); }, 0.2f);
				}
			}
		}

		public virtual void UseTargetted(Vector3 worldPosition)
		{
		}

		public virtual void Tick(float deltaTime)
		{
			// At critical health the countdown runs faster by PPTimeOfNeedItemCooldownDecrease
			// percent: with 50, each second removes 1.5 s.
			if (_cooldown > 0)
			{

				//PP - Cooldown reduction chance bonus if player is critical health
				float percentageToReduceCooldown = _player.isCriticalHealth ? _player.GetAttributeValue(Attrib.PPTimeOfNeedItemCooldownDecrease) : 0f;

				_cooldown -= deltaTime * ( 1f + ( percentageToReduceCooldown / 100f ) );

				// Dropping below 0 snaps the cooldown to 0 so CanUse passes, and flashes the HUD
				// button, which must already be set.
				if (_cooldown < 0)
				{
					_cooldown = 0;

					button.PlayButtonFlashEffect( );
				}

			}
		}

		public virtual bool IsTargetable()
		{
			return false;
		}

		/// <summary>
		/// Percent bonuses add up before one multiply. The HP-potion cooldown type adds
		/// IncreaseHPPotionValue, the potion subtype adds IncreasePotionValue, and an active Quench
		/// Thirst adds HPPotionIncreasePercent and is consumed. For example, 100 base with 10, 20
		/// and 30 heals 160.
		/// </summary>
		protected void HealPlayerFromPotion(ItemDef itemDef, float baseHealAmount)
		{
			// Calculate HP increase percentage
			float healthModifier = 0;

			if (itemDef.sharedCooldownType == ItemSharedCooldownType.HPPotion)
			{
				float healModifierBonus = _player.GetAttributeValue(Attrib.IncreaseHPPotionValue);
				healthModifier += healModifierBonus;
			}

			if (itemDef.subtype == ItemSubtype.Potion)
			{
				float potionModifierBonus = _player.GetAttributeValue(Attrib.IncreasePotionValue);
				healthModifier += potionModifierBonus;
			}

			if (_player.HasStatusEffect(StatusEffectType.QuenchThirst))
			{
				healthModifier += _player.GetAttributeValue(Attrib.HPPotionIncreasePercent);
				_player.RemoveStatusEffectType(StatusEffectType.QuenchThirst);
			}

			float healAmount = baseHealAmount * (1f + (healthModifier / 100f));

			// Overheal is granted only when the player is already at full health before this heal
			// and has a positive PPOverHealHealthIncrease.
			if (_player.isFullHealth && _player.GetAttributeValue(Attrib.PPOverHealHealthIncrease) > 0)
			{
				_player.AddStatusEffect(new StatusEffect(StatusEffectType.Overheal, this, 1, false));
			}
			_player.HealHP(healAmount, true);
		}

		/// <summary>
		/// Uses the same additive scheme for AP: 50 base with IncreaseAPPotionValue 10 and
		/// IncreasePotionValue 20 grants 65.
		/// </summary>
		protected void GiveAPToPlayerFromPotion(ItemDef itemDef, float baseAPAmount)
		{
			// Calculate AP increase percentage
			float apModifier = 0;

			if (itemDef.sharedCooldownType == ItemSharedCooldownType.APPotion)
			{
				float apModifierBonus = _player.GetAttributeValue(Attrib.IncreaseAPPotionValue);
				apModifier += apModifierBonus;
			}

			if (itemDef.subtype == ItemSubtype.Potion)
			{
				float potionModifierBonus = _player.GetAttributeValue(Attrib.IncreasePotionValue);
				apModifier += potionModifierBonus;
			}

			float apAmount =  baseAPAmount * (1f + (apModifier / 100f));
			_player.ModifyAP(apAmount, true, false, true);
		}

		/// <summary>
		/// A single potion bonus scales both parts: 100 HP and 40 AP with a bonus of 25 become 125
		/// and 50.
		/// </summary>
		protected void RestoreHPAPFromElixir(ItemDef itemDef, float baseHPAmount, float baseAPAmount)
		{
			// Calculate HP/AP increase percentage
			float potionModifier = 0;

			if (itemDef.subtype == ItemSubtype.Potion)
			{
				float potionModifierBonus = _player.GetAttributeValue(Attrib.IncreasePotionValue);
				potionModifier += potionModifierBonus;
			}

			float healthModifier = baseHPAmount * (1f + (potionModifier / 100f));
			float apModifier = baseAPAmount * (1f + (potionModifier / 100f));
			_player.ElixirModifyHPAP(healthModifier, apModifier, true);
		}

		/// <summary>
		/// Takes a bomb from the pool under the type's name and starts it at position, flying
		/// throwDistance along y with no start offset. The caller can still override its damage
		/// before the throw ends.
		/// </summary>
		public static BattleItemBomb SpawnBomb(Player player, GameObject prefab, BattleItemType type, Vector3 position, float throwDistance,
			Action<Vector3> explosionCallback = null, Action<Monster> damagedMonsterCallback = null)
		{
			var gameObject = ObjectPooling.Spawn(prefab, type.ToString(), position, Quaternion.identity);
			var itemBomb = gameObject.GetComponent<BattleItemBomb>();
			itemBomb.SetData(player, position, new Vector3(0, throwDistance, 0), Vector3.zero, explosionCallback, damagedMonsterCallback);
			return itemBomb;
		}
	}
}
