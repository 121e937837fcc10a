using UnityEngine;

namespace CALNEVEL
{
	// Prescient Strike: the player sees the attacks coming and dodges them all for a while.
	public class BattleAbility_19 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			PlayCastingAnimation("shadow_veil", CastingAnimationType.Dark);
		}

		protected override void CastingEffectFinished()
		{
			base.CastingEffectFinished();
			_player.AddStatusEffect(new StatusEffect(StatusEffectType.AlwaysDodge, this, StatusEffectLevel));
			AbilityDone();
		}
	}
}
