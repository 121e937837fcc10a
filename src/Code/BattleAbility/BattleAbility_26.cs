using UnityEngine;

namespace CALNEVEL
{
	// Purification: the player's strikes purify, setting fallen monsters' neighbours alight.
	public class BattleAbility_26 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			PlayCastingAnimation("mage_ability_remedy", CastingAnimationType.Light);
		}

		protected override void CastingEffectFinished()
		{
			base.CastingEffectFinished();
			_player.AddStatusEffect(new StatusEffect(StatusEffectType.Purifier, this, StatusEffectLevel));
			AbilityDone();
		}
	}
}
