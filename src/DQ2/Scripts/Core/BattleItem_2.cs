using UnityEngine;

namespace CALNEVEL
{
	public class BattleItem_2 : BattleItem
	{
		public BattleItem_2(ItemInst itemInst) : base(itemInst)
		{
		}

		public override void UseItem(bool freeUse = false)
		{
			base.UseItem(freeUse);
			RestoreHPAPFromElixir(_itemInst.Def, _itemInst.Def.value1, _itemInst.Def.value2);
		}
	}
}
