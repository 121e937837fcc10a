/*
 * After the shared use flow, grants value1 AP, with potion AP bonuses applied.
 */
using UnityEngine;

namespace CALNEVEL
{
	public class BattleItem_14 : BattleItem
	{
		public BattleItem_14(ItemInst itemInst) : base(itemInst)
		{
		}

		public override void UseItem(bool freeUse = false)
		{
			base.UseItem(freeUse);
			GiveAPToPlayerFromPotion(_itemInst.Def, _itemInst.Def.value1);
		}
	}
}
