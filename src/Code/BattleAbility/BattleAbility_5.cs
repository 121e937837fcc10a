/*
 * Cuts item and battle cooldowns by a percentage of their base cooldowns and shows the HUD
 * feedback. It also grants the RearmBonusAp attribute as AP.
 */
using UnityEngine;
using CALNEVEL;

namespace CALNEVEL
{
	public class BattleAbility_5 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);

			// effect
			_player.PlayAnimation("rearm", false, 1f);
			EffectManager.PlayFgEffect(EffectType.Rearm, _player.transform.position, _player.transform, false, null, 0f, _player);
			EffectManager.PlayBgEffect(EffectType.RearmBg, _player.transform.position, _player.transform, false, null, 0f, _player);

			// action
			var val = GetValue(0);
			// The value is a percentage, so 25 becomes 0.25 for both reductions.
			val /= 100;
			_player.ReduceItemCooldownsByPercentOfBaseCooldown(val);
			_player.ReduceBattleCooldownsByPercentOfBaseCooldown(val);

			// show cooldown update
			ScreenHUD.instance.PlayItemsCooldownReduceEffect();
			ScreenHUD.instance.PlayToolCooldownReduceEffect();
			
			// give bonus AP
			var bonusAp = _player.GetAttributeValue(Attrib.RearmBonusAp);
			// A bonus of zero or less skips ModifyAP.
			if (bonusAp > 0)
			{
				_player.ModifyAP(bonusAp);
			}
		}
		
		public override void DisableAbility()
		{
			AbilityDone();
		}
	}
}
