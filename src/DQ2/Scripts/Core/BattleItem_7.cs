/*
 * After the shared use flow, heals value1 HP, scaled by the potion heal bonuses.
 */
using UnityEngine;

namespace CALNEVEL
{
	public class BattleItem_7 : BattleItem
	{
		public BattleItem_7(ItemInst itemInst) : base(itemInst)
		{
		}

		public override void UseItem(bool freeUse = false)
		{
			base.UseItem(freeUse);
			HealPlayerFromPotion(_itemInst.Def, _itemInst.Def.value1);
		}
	}
}
