using UnityEngine;

namespace CALNEVEL
{
	// Confining Dark: traps a monster in a bubble of darkness.
	public class BattleAbility_11 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			PlayCastingAnimation("generic_casting", CastingAnimationType.Dark);
		}

		protected override void CastingEffectFinished()
		{
			base.CastingEffectFinished();
			Monster target = ActorFactory.RandomActiveMonsterOnScreen(monster => monster.IsAlive());
			if (target != null)
			{
				Game.SpawnBattleEffect(BattleEffectType.Dark, _player, BattleEffectLevel, target.HeadPos, false);
			}
			AbilityDone();
		}
	}
}
