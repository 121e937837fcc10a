using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// Temporal Flux: freezes some of the monsters in time.
	public class BattleAbility_25 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			PlayCastingAnimation("generic_casting", CastingAnimationType.Magical);
		}

		protected override void CastingEffectFinished()
		{
			base.CastingEffectFinished();
			List<Monster> targets = BattleEffect.GetRandomMonstersOnScreen((int)GetValue(0));
			for (int i = 0; i < targets.Count; i++)
			{
				targets[i].AddStatusEffect(new StatusEffect(StatusEffectType.ChronoMaster, _player, StatusEffectLevel));
			}
			AbilityDone();
		}
	}
}
