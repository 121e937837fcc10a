using UnityEngine;

namespace CALNEVEL
{
	// Berserker Rage: the player flies into a rage.
	public class BattleAbility_35 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			PlayCastingAnimation("generic_casting", CastingAnimationType.Fire);
		}

		protected override void CastingEffectFinished()
		{
			base.CastingEffectFinished();
			Game.CreateGenEffect(_player.transform.position, GenEffectType.BerserkCast, -1, _player.transform);
			_player.AddStatusEffect(new StatusEffect(StatusEffectType.Berserk, this, StatusEffectLevel));
			AbilityDone();
		}
	}
}
