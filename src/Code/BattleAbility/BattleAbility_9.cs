using UnityEngine;

namespace CALNEVEL
{
	// Mortal Draw: a lightning-fast draw that cuts the monsters in its arc; wounded ones are struck critically.
	public class BattleAbility_9 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			_player.PlayAnimation("mighty_swing", true, 1f);
			Game.CreateGenEffect(_player.transform.position, GenEffectType.MightySwing, -1, _player.transform);
			_player.SetAbilityColliderInfo(PlayerAnimations.mighty_swing, DrawHit);
		}

		bool DrawHit(Monster monster)
		{
			DamageData damage = new DamageData
			{
				amount = GetValue(0),
				damageType = DamageType.Physical,
				attackType = AttackType.Melee,
				source = _player,
				shouldPauseFrame = true,
				knockbackY = _player.GetModifiedKnockbackForce(0.2f)
			};
			if (monster.CurrentHPRatio < 0.5f)
			{
				damage.amount *= _player.GetAttributeValue(Attrib.CriticalDamage);
				damage.isCriticalHit = true;
			}
			return monster.TakeDamage(damage);
		}

		public override void DisableAbility()
		{
			AbilityDone();
		}
	}
}
