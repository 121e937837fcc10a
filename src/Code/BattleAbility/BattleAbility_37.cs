using UnityEngine;

namespace CALNEVEL
{
	// Regal Strut: the player struts with regal might, amplifying their power.
	public class BattleAbility_37 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			PlayCastingAnimation("generic_casting", CastingAnimationType.Light);
		}

		protected override void CastingEffectFinished()
		{
			base.CastingEffectFinished();
			_player.AddStatusEffect(new StatusEffect(StatusEffectType.Amplify, this, StatusEffectLevel));
			AbilityDone();
		}
	}
}
