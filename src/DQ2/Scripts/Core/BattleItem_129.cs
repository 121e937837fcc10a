/*
 * After the shared use flow, plays an eat effect on the player, heals value1 HP and adds value2
 * AP; neither amount gets potion scaling.
 */
using UnityEngine;

namespace CALNEVEL
{
	public class BattleItem_129 : BattleItem
	{
		public BattleItem_129(ItemInst itemInst) : base(itemInst)
		{
		}

		public override void UseItem(bool freeUse = false)
		{
			base.UseItem(freeUse);
			Game.CreateGenEffect(_player.transform.position, GenEffectType.EatEffect, -1, _player.transform);
			_player.HealHP(_itemInst.Def.value1, true);
			_player.ModifyAP(_itemInst.Def.value2, true, false, true);
		}
	}
}
