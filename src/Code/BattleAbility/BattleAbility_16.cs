using UnityEngine;

namespace CALNEVEL
{
	// Diamondoss: shakes the earth, rupturing the ground under the monsters.
	public class BattleAbility_16 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			PlayCastingAnimation("mage_ability_quake", CastingAnimationType.Earth);
		}

		protected override void CastingEffectFinished()
		{
			base.CastingEffectFinished();
			Game.SpawnQuake(_player, BattleEffectLevel, Mathf.Max(1, (int)GetValue(0)), false);
			AbilityDone();
		}
	}
}
