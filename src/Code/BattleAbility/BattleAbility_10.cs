using UnityEngine;

namespace CALNEVEL
{
	// Cleansing Light: washes the player clean of every ailment and sears the monsters around with light.
	public class BattleAbility_10 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			PlayCastingAnimation("mage_ability_remedy", CastingAnimationType.Light);
		}

		protected override void CastingEffectFinished()
		{
			base.CastingEffectFinished();
			Game.CreateGenEffect(_player.transform.position, GenEffectType.RemedyBG, -1, _player.transform);
			Game.CreateGenEffect(_player.transform.position, GenEffectType.RemedyFG, -1, _player.transform);
			_player.RemoveAllNegativeStatusEffects();

			float radius = GetValue(1);
			DamageData damage = new DamageData
			{
				amount = GetValue(0),
				damageType = DamageType.Light,
				attackType = AttackType.Other,
				source = _player,
				minimumRadius = radius,
				maximumRadius = radius
			};
			Game.DamageMonstersInRadius(_player.CenterPos, damage);
			AbilityDone();
		}
	}
}
