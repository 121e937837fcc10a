using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// Tsunamika: freezing waters burst under the monsters.
	public class BattleAbility_14 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			PlayCastingAnimation("generic_casting", CastingAnimationType.Ice);
		}

		protected override void CastingEffectFinished()
		{
			base.CastingEffectFinished();
			List<Monster> targets = BattleEffect.GetRandomMonstersOnScreen((int)GetValue(0));
			if (targets.Count == 0)
			{
				Game.SpawnBattleEffect(BattleEffectType.Ice, _player, BattleEffectLevel, BattleEffect.GetSpawnPosRelativeToPlayer(_player), false);
			}
			for (int i = 0; i < targets.Count; i++)
			{
				Game.SpawnBattleEffect(BattleEffectType.Ice, _player, BattleEffectLevel, targets[i].Position, false);
			}
			AbilityDone();
		}
	}
}
