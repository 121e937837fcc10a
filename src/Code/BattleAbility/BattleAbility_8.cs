using UnityEngine;

namespace CALNEVEL
{
	// Magical Mending: mends the player's wounds with magic.
	public class BattleAbility_8 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			PlayCastingAnimation("mage_ability_cure", CastingAnimationType.Healing);
		}

		protected override void CastingEffectFinished()
		{
			base.CastingEffectFinished();
			Game.CreateGenEffect(_player.transform.position, GenEffectType.CureBG, -1, _player.transform);
			Game.CreateGenEffect(_player.transform.position, GenEffectType.CureFG, -1, _player.transform);
			_player.HealHP(GetValue(0), true);
			AbilityDone();
		}
	}
}
