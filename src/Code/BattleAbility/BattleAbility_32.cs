using UnityEngine;

namespace CALNEVEL
{
	// Pride Guard: a barrier shields the player for a while.
	public class BattleAbility_32 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			PlayCastingAnimation("mage_ability_barrier", CastingAnimationType.Magical);
		}

		protected override void CastingEffectFinished()
		{
			base.CastingEffectFinished();
			Game.CreateGenEffect(_player.transform.position, GenEffectType.BarrierEffect, -1, _player.transform);
			_player.AddStatusEffect(new StatusEffect(StatusEffectType.Barrier, this, StatusEffectLevel));
			AbilityDone();
		}
	}
}
