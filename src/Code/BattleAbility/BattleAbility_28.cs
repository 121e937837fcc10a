using UnityEngine;

namespace CALNEVEL
{
	// Green Genius: the player regenerates ability points for a while.
	public class BattleAbility_28 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			PlayCastingAnimation("mage_ability_life", CastingAnimationType.Healing);
		}

		protected override void CastingEffectFinished()
		{
			base.CastingEffectFinished();
			_player.AddStatusEffect(new StatusEffect(StatusEffectType.APRegen, this, StatusEffectLevel));
			AbilityDone();
		}
	}
}
