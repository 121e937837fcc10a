using UnityEngine;

namespace CALNEVEL
{
	// Animal Instinct: the player takes on the shroud of a bear, a warg or a zu.
	public class BattleAbility_30 : BattleAbility
	{
		static readonly StatusEffectType[] SHROUDS = { StatusEffectType.BearShroud, StatusEffectType.WargShroud, StatusEffectType.ZuShroud };

		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			PlayCastingAnimation("generic_casting", CastingAnimationType.Earth);
		}

		protected override void CastingEffectFinished()
		{
			base.CastingEffectFinished();
			StatusEffectType shroud = SHROUDS[UnityEngine.Random.Range(0, SHROUDS.Length)];
			_player.AddStatusEffect(new StatusEffect(shroud, this, StatusEffectLevel));
			AbilityDone();
		}
	}
}
