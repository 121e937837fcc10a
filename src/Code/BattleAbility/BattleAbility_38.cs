using UnityEngine;

namespace CALNEVEL
{
	// Atrophy: withers the defence of the monsters it cuts, and the cut is always critical.
	public class BattleAbility_38 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			_player.PlayAnimation("eviscerate", true, 1f);
			EffectManager.PlayFgEffect(EffectType.eviscerate, _player.transform.position, _player.transform, false, null, 0f, _player);

			// While set, every weapon hit of the player is a critical one.
			_player.eviscerateAbility = this;
			_player.SetAbilityColliderInfo(PlayerAnimations.eviscerate, AtrophyHit);
		}

		bool AtrophyHit(Monster monster)
		{
			bool hit = _player.DamageMonster(monster);
			if (hit && monster.IsAlive())
			{
				monster.AddStatusEffect(new StatusEffect(StatusEffectType.Dismantle, _player, StatusEffectLevel));
			}
			return hit;
		}

		public override void DisableAbility()
		{
			ClearEviscerate();
			AbilityDone();
		}

		public override void Cleanup()
		{
			ClearEviscerate();
		}

		void ClearEviscerate()
		{
			if (_player != null && _player.eviscerateAbility == this)
			{
				_player.eviscerateAbility = null;
			}
		}
	}
}
