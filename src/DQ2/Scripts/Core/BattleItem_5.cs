using UnityEngine;

namespace CALNEVEL
{
	public class BattleItem_5 : BattleItem
	{
		public BattleItem_5(ItemInst itemInst) : base(itemInst)
		{
		}

		public override void UseItem(bool freeUse = false)
		{
			base.UseItem(freeUse);
			_player.AddStatusEffect(new StatusEffect(StatusEffectType.Invulnverable, this, 1));
		}
	}
}
