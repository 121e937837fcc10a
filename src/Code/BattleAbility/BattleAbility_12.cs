using UnityEngine;

namespace CALNEVEL
{
	// Transcending Time: the player steps outside of time; the other abilities and the items come back sooner.
	public class BattleAbility_12 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			PlayCastingAnimation("generic_casting", CastingAnimationType.Magical);
		}

		protected override void CastingEffectFinished()
		{
			base.CastingEffectFinished();
			_player.ReduceOtherAbilitiesCooldown(this, GetValue(0));
			_player.ReduceItemCooldownsByPercentOfBaseCooldown(GetValue(1) / 100f);
			_player.PlayFullPaletteAnim(Game.Def.animPaletteDefs.blueAnim, 1);
			if (ScreenHUD.instance != null)
			{
				ScreenHUD.instance.PlayItemsCooldownReduceEffect();
			}
			AbilityDone();
		}
	}
}
