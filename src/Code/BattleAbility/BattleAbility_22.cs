using UnityEngine;

namespace CALNEVEL
{
	// Restoration: the player slowly regenerates health.
	public class BattleAbility_22 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			PlayCastingAnimation("mage_ability_regen", CastingAnimationType.Healing);
		}

		protected override void CastingEffectFinished()
		{
			base.CastingEffectFinished();
			Game.CreateGenEffect(_player.transform.position, GenEffectType.RegenEffect, -1, _player.transform);
			_player.AddStatusEffect(new StatusEffect(StatusEffectType.HPRegen, this, StatusEffectLevel));
			AbilityDone();
		}
	}
}
