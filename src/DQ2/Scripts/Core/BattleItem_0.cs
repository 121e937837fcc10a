using UnityEngine;

namespace CALNEVEL
{
	public class BattleItem_0 : BattleItem
	{
		public BattleItem_0(ItemInst itemInst) : base(itemInst)
		{
		}

		public override void UseItem(bool freeUse = false)
		{
			base.UseItem(freeUse);
			HealPlayerFromPotion(_itemInst.Def, _itemInst.Def.value1);
		}
	}
}
