using UnityEngine;

namespace CALNEVEL
{
	public class BattleItem_1 : BattleItem
	{
		public BattleItem_1(ItemInst itemInst) : base(itemInst)
		{
		}

		public override void UseItem(bool freeUse = false)
		{
			base.UseItem(freeUse);
			GiveAPToPlayerFromPotion(_itemInst.Def, _itemInst.Def.value1);
		}
	}
}
