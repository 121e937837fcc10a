using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// Puppeteer: bewilders some of the monsters so they lose their way.
	public class BattleAbility_40 : BattleAbility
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
				targets[i].AddStatusEffect(new StatusEffect(StatusEffectType.Muddle, _player, StatusEffectLevel));
			}
			AbilityDone();
		}
	}
}
