using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// Curse Seal: seals a curse on some of the monsters.
	public class BattleAbility_27 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			PlayCastingAnimation("generic_casting", CastingAnimationType.Dark);
		}

		protected override void CastingEffectFinished()
		{
			base.CastingEffectFinished();
			List<Monster> targets = BattleEffect.GetRandomMonstersOnScreen((int)GetValue(0));
			for (int i = 0; i < targets.Count; i++)
			{
				targets[i].AddStatusEffect(new StatusEffect(StatusEffectType.MageMark, _player, StatusEffectLevel));
			}
			AbilityDone();
		}
	}
}
