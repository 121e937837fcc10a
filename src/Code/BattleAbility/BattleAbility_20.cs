using UnityEngine;

namespace CALNEVEL
{
	// Rend: a tearing strike that leaves the monsters close by bleeding.
	public class BattleAbility_20 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			_player.PlayAnimation("gut_shot", true, 1f);
			EffectManager.PlayFgEffect(EffectType.gut_shot, _player.transform.position, _player.transform, false, RendFinished, 0f, _player);

			float radius = GetValue(1);
			DamageData damage = new DamageData
			{
				amount = GetValue(0),
				damageType = DamageType.Physical,
				attackType = AttackType.Melee,
				source = _player,
				minimumRadius = radius,
				maximumRadius = radius
			};
			Game.DamageMonstersInRadius(_player.CenterPos, damage, 1f, monster =>
			{
				if (monster.IsAlive())
				{
					monster.AddStatusEffect(new StatusEffect(StatusEffectType.Bleed, _player, StatusEffectLevel));
				}
			});
		}

		void RendFinished()
		{
			AbilityDone();
		}
	}
}
