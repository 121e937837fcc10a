using UnityEngine;

namespace CALNEVEL
{
	// Forced Evolution: empowers the player for a while.
	public class BattleAbility_29 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			PlayCastingAnimation("generic_casting", CastingAnimationType.Magical);
		}

		protected override void CastingEffectFinished()
		{
			base.CastingEffectFinished();
			_player.AddStatusEffect(new StatusEffect(StatusEffectType.Empowered, this, StatusEffectLevel));
			AbilityDone();
		}
	}
}
