using UnityEngine;

namespace CALNEVEL
{
	// World Shaper: spikes of earth burst out of the road ahead.
	public class BattleAbility_34 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			PlayCastingAnimation("mage_ability_quake", CastingAnimationType.Earth);
		}

		protected override void CastingEffectFinished()
		{
			base.CastingEffectFinished();
			Game.SpawnEarthSpikes(_player, BattleEffectLevel, Mathf.Max(1, (int)GetValue(0)), false);
			AbilityDone();
		}
	}
}
