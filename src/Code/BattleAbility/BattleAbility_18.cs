using UnityEngine;

namespace CALNEVEL
{
	// Chill Hand: an icy touch that hurts and frosts the monsters close by.
	public class BattleAbility_18 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			PlayCastingAnimation("mage_ability_icenova", CastingAnimationType.Ice);
		}

		protected override void CastingEffectFinished()
		{
			base.CastingEffectFinished();
			float radius = GetValue(1);
			DamageData damage = new DamageData
			{
				amount = GetValue(0),
				damageType = DamageType.Ice,
				attackType = AttackType.Other,
				source = _player,
				minimumRadius = radius,
				maximumRadius = radius
			};
			Game.DamageMonstersInRadius(_player.CenterPos, damage, 1f, monster =>
			{
				if (monster.IsAlive())
				{
					monster.PlayPaletteAnim(Game.Def.animPaletteDefs.iceAnim);
					monster.AddStatusEffect(new StatusEffect(StatusEffectType.Frost, _player, StatusEffectLevel));
				}
			});
			AbilityDone();
		}
	}
}
