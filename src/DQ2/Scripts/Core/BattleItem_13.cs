/*
 * After the shared use flow, grants value1 AP, scaled by the potion AP bonuses.
 */
using UnityEngine;

namespace CALNEVEL
{
	public class BattleItem_13 : BattleItem
	{
		public BattleItem_13(ItemInst itemInst) : base(itemInst)
		{
		}

		public override void UseItem(bool freeUse = false)
		{
			base.UseItem(freeUse);
			GiveAPToPlayerFromPotion(_itemInst.Def, _itemInst.Def.value1);
		}
	}
}
