/*
 * Plays a slash, and when the background effect calls EnableSlash, adds a Slash status effect at
 * the ability's status level, calls AbilityDone and then fires the weapon, so the weapon use comes
 * after the effect is applied.
 */
using UnityEngine;
using CALNEVEL;

namespace CALNEVEL
{
	public class BattleAbility_2 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			
			_player.PlayAnimation("slash", false, 1f);
			EffectManager.PlayFgEffect(EffectType.Slash, _player.transform.position, _player.transform, false, null, 0f, _player, 1);
			EffectManager.PlayBgEffect(EffectType.SlashBg, _player.transform.position, _player.transform, false, EnableSlash, 0f, _player, 1);
		}

		public void EnableSlash()
		{
			var effect = new StatusEffect(StatusEffectType.Slash, this, this.StatusEffectLevel);
			_player.AddStatusEffect(effect);
			AbilityDone();
			_player.UseWeapon(false, false, false);
		}
	}
}
