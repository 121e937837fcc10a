/*
 * After the shared use flow, adds value1 AP, scaled by the potion AP bonuses.
 */
using UnityEngine;

namespace CALNEVEL
{
	public class BattleItem_12 : BattleItem
	{
		public BattleItem_12(ItemInst itemInst) : base(itemInst)
		{
		}

		public override void UseItem(bool freeUse = false)
		{
			base.UseItem(freeUse);
			GiveAPToPlayerFromPotion(_itemInst.Def, _itemInst.Def.value1);
		}
	}
}
