/*
 * Use plays the virtue strike animation and, when the TrueVirtue attribute is above zero, an
 * explosion effect that follows the player. EnableAbility calls AbilityDone, fires an upward
 * projectile and, with TrueVirtue, deals area damage centred on that explosion. Tick detaches the
 * explosion from the player from frame 5 on.
 */
using UnityEngine;
using CALNEVEL;

namespace CALNEVEL
{
	public class BattleAbility_7 : BattleAbility
	{
		GenEffect _explodeEffect = null;

		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			
			_player.PlayAnimation("virtue_strike", false, 1f);
			EffectManager.PlaySwordOverlayEffect(EffectType.VirtueStrike, _player.transform.position, _player.transform, false, null, 0f, _player);

			bool doTrueVirtue = (_player.GetAttributeValue(Attrib.TrueVirtue) > 0);
			if (doTrueVirtue)
			{
				_explodeEffect = Game.CreateGenEffect(_player.CenterPos, GenEffectType.TrueVirtue, -1, _player.transform);
			}
		}

		public override void EnableAbility()
		{
			AbilityDone();
			
			ProjectileManager.CreateProjectile(ProjectileType.VirtueStrike, ProjectileLevel, _player.transform.position, _player, Vector2.up, 0);
			_player.PlayWeaponPaletteAnim(Game.Def.animPaletteDefs.yellowAnim);

			bool doTrueVirtue = (_player.GetAttributeValue(Attrib.TrueVirtue) > 0);
			if (doTrueVirtue)
			{
				var projectileDef = Game.def.projectileDefs.GetDef(ProjectileType.VirtueStrike);
				float damagePercent = _player.GetAttributeValue(Attrib.TrueVirtueDamagePercent);
				float radius = _player.GetAttributeValue(Attrib.TrueVirtueRadius);
				DamageData trueVirtueData = projectileDef.GetDamageData(ProjectileLevel);
				// The percentage scales the projectile damage: 200 at 40 percent deals 80. Only
				// minimumRadius is set.
				trueVirtueData.amount *= (damagePercent / 100);
				trueVirtueData.minimumRadius = radius;

				// This uses the effect created in Use, so Use must come first. The centre is
				// raised 0.33 above the effect.
				Game.DamageMonstersInRadius(_explodeEffect.transform.position.Vec2() + Vector2.up * 0.33f, trueVirtueData);
			}
		}
		
		public override void Tick(float deltaTime)
		{
			base.Tick(deltaTime);
			
			if (_explodeEffect != null && _explodeEffect.Sprite_TinyAnimator.FrameIndex >= 5)
			{
				_explodeEffect.followTransform = null;
			}
		}
	}
}
