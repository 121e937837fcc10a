using UnityEngine;

namespace CALNEVEL
{
	// Dark Pulse: a wave of darkness bursts out of the player.
	public class BattleAbility_24 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			PlayCastingAnimation("generic_casting", CastingAnimationType.Dark);
		}

		protected override void CastingEffectFinished()
		{
			base.CastingEffectFinished();
			Game.CreateGenEffect(_player.CenterPos, GenEffectType.DarkBubble);
			float radius = GetValue(1);
			DamageData damage = new DamageData
			{
				amount = GetValue(0),
				damageType = DamageType.Dark,
				attackType = AttackType.Other,
				source = _player,
				minimumRadius = radius,
				maximumRadius = radius
			};
			Game.DamageMonstersInRadius(_player.CenterPos, damage, 1f, monster =>
			{
				Game.CreateGenEffect(monster.Position, GenEffectType.DarkHitEffect, -1, monster.hitEffectTransform);
			});
			AbilityDone();
		}
	}
}
