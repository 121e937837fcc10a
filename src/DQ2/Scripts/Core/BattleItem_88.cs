/*
 * After the shared use flow, constructs a new Pigeon and keeps no reference to it.
 */
using UnityEngine;

namespace CALNEVEL
{
	public class BattleItem_88 : BattleItem
	{
		public BattleItem_88(ItemInst itemInst) : base(itemInst)
		{
		}

		public override void UseItem(bool freeUse = false)
		{
			base.UseItem(freeUse);
			var pigeon = new Pigeon();
		}
	}
}
