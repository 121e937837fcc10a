using UnityEngine;

namespace CALNEVEL
{
	// Greed: drains the monsters close by, and every monster hit pays the player in ability points.
	public class BattleAbility_39 : BattleAbility
	{
		const float AP_PER_MONSTER = 1f;

		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			PlayCastingAnimation("generic_casting", CastingAnimationType.Dark);
		}

		protected override void CastingEffectFinished()
		{
			base.CastingEffectFinished();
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
			int hitCount = 0;
			Game.DamageMonstersInRadius(_player.CenterPos, damage, 1f, monster =>
			{
				hitCount++;
			});
			if (hitCount > 0)
			{
				_player.ModifyAP(hitCount * AP_PER_MONSTER);
			}
			AbilityDone();
		}
	}
}
