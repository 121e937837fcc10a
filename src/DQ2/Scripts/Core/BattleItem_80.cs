/*
 * After the shared use flow, fires one PoisonDart projectile from the player's position along
 * Vector2.up.
 */
using UnityEngine;

namespace CALNEVEL
{
	public class BattleItem_80 : BattleItem
	{
		public BattleItem_80(ItemInst itemInst) : base(itemInst)
		{
		}

		public override void UseItem(bool freeUse = false)
		{
			base.UseItem(freeUse);
			ProjectileManager.CreateProjectile(ProjectileType.PoisonDart, 1, _player.transform.position,
				_player, Vector2.up, 0);
		}
	}
}
