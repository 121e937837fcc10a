/*
 * After the shared use flow, heals value1 HP, with potion heal bonuses applied.
 */
using UnityEngine;

namespace CALNEVEL
{
	public class BattleItem_9 : BattleItem
	{
		public BattleItem_9(ItemInst itemInst) : base(itemInst)
		{
		}

		public override void UseItem(bool freeUse = false)
		{
			base.UseItem(freeUse);
			HealPlayerFromPotion(_itemInst.Def, _itemInst.Def.value1);
		}
	}
}
