/*
 * After the shared use flow, gives the player an Empowered status effect sourced from this item.
 */
using UnityEngine;

namespace CALNEVEL
{
	public class BattleItem_120 : BattleItem
	{
		public BattleItem_120(ItemInst itemInst) : base(itemInst)
		{
		}

		public override void UseItem(bool freeUse = false)
		{
			base.UseItem(freeUse);
			_player.AddStatusEffect(new StatusEffect(StatusEffectType.Empowered, this, 1, false));
		}
	}
}
