using UnityEngine;

namespace CALNEVEL
{
	public class BattleItem_4 : BattleItem
	{
		public BattleItem_4(ItemInst itemInst) : base(itemInst)
		{
		}

		public override void UseItem(bool freeUse = false)
		{
			base.UseItem(freeUse);
			HealPlayerFromPotion(_itemInst.Def, _itemInst.Def.value1);
		}
	}
}
