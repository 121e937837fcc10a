using UnityEngine;

namespace CALNEVEL
{
	// Hegemony: a war cry that rallies the player.
	public class BattleAbility_36 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			PlayCastingAnimation("generic_casting", CastingAnimationType.Fire);
		}

		protected override void CastingEffectFinished()
		{
			base.CastingEffectFinished();
			Game.CreateGenEffect(_player.transform.position, GenEffectType.WarCryBG, -1, _player.transform);
			Game.CreateGenEffect(_player.transform.position, GenEffectType.WarCryFG, -1, _player.transform);
			_player.AddStatusEffect(new StatusEffect(StatusEffectType.Warcry, this, StatusEffectLevel));
			AbilityDone();
		}
	}
}
