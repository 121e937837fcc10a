/*
 * Throws a burst of pooled magic bombs. Use plays the animation, and EnableAbility spawns the
 * bombs, giving each the ability's damage/radius value and a randomly scattered target offset.
 */
using System;
using UnityEngine;
using CALNEVEL;

namespace CALNEVEL
{
	public class BattleAbility_6 : BattleAbility
	{
		const float OFFSET_RANGE = 1.25f;

		/// <summary>
		/// Static, so all instances share the prefab loaded by the first constructor.
		/// </summary>
		static GameObject _magicBombPrefab;
		
		public BattleAbility_6()
		{
			if (_magicBombPrefab == null)
			{
				_magicBombPrefab = BattleItem.GetBattleItemPrefab(BattleItemType.MagicBomb);
			}
		}
		
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			
			_player.PlayAnimation("bomb_barrage", false, 1f);
			EffectManager.PlayBgEffect(EffectType.bomb_barrage, _player.transform.position, _player.transform, false, null, 0f, _player);
		}
		
		public override void EnableAbility()
		{
			var magicBombItemDef = DefManager.GetItemDef(1);
			float verticalOffsetExplosionCenter = magicBombItemDef.value3;
			
			var throwOffset = new Vector3(-0.2f, 1.7f, 0);
			
			// The count is truncated: 3.9 throws 3, and zero or less throws none.
			var numToThrow = (int)GetValue(1);
			for (var i = 0; i < numToThrow; i++)
			{
				var go = ObjectPooling.Spawn(_magicBombPrefab, BattleItemType.MagicBomb.ToString(), _player.transform.position + throwOffset, Quaternion.identity, null);
				var magicBomb = go.GetComponent<BattleItemBomb>();
				magicBomb.SetDamageAndRadiusIncrease(GetValue(0));
				
				float horizontalOffset = UnityEngine.Random.Range(-OFFSET_RANGE, OFFSET_RANGE);
				// Offsets fall within 1.25 either way, horizontally around zero and vertically
				// around the item def's value3.
				float verticalOffset = verticalOffsetExplosionCenter + UnityEngine.Random.Range(-OFFSET_RANGE, OFFSET_RANGE);
				magicBomb.SetData(_player, _player.transform.position + throwOffset, new Vector3(horizontalOffset, verticalOffset, 0), throwOffset);
			}
		}

		public override void DisableAbility()
		{
			AbilityDone();
		}
	}
}
