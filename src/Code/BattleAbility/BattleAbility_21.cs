using UnityEngine;

namespace CALNEVEL
{
	// Preempt: the player moves before the monsters can, quickened for a while.
	public class BattleAbility_21 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			PlayCastingAnimation("generic_casting", CastingAnimationType.Magical);
		}

		protected override void CastingEffectFinished()
		{
			base.CastingEffectFinished();
			_player.AddStatusEffect(new StatusEffect(StatusEffectType.Hyper, this, StatusEffectLevel));
			AbilityDone();
		}
	}
}
