using UnityEngine;

namespace CALNEVEL
{
	// Typhoonia: raises a sand twister that sweeps the road ahead.
	public class BattleAbility_15 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			PlayCastingAnimation("generic_casting", CastingAnimationType.Earth);
		}

		protected override void CastingEffectFinished()
		{
			base.CastingEffectFinished();
			Game.SpawnBattleEffect(BattleEffectType.Sandstorm, _player, BattleEffectLevel, _player.transform.position, false);
			AbilityDone();
		}
	}
}
