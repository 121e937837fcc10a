/*
 * After the shared use flow, plays an eat effect attached to the player and heals value1 HP
 * without potion scaling.
 */
using UnityEngine;

namespace CALNEVEL
{
	public class BattleItem_84 : BattleItem
	{
		public BattleItem_84(ItemInst itemInst) : base(itemInst)
		{
		}

		public override void UseItem(bool freeUse = false)
		{
			base.UseItem(freeUse);
			Game.CreateGenEffect(_player.transform.position, GenEffectType.EatEffect, -1, _player.transform);
			_player.HealHP(_itemInst.Def.value1, true);
		}
	}
}
