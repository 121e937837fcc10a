using UnityEngine;

namespace CALNEVEL
{
	// The rogue's super: quicker while it lasts, every touch sends raven claws at the monsters.
	public class RogueSuperAbility : BattleSuperAbility
	{
		RawAttributeBonus _agilityBonus;

		public RogueSuperAbility(Player player) : base(player, Game.Def.superAbilityDefs.rogueSuperData)
		{
		}

		protected override void SuperActivated()
		{
			base.SuperActivated();

			SuperAbilityDefs defs = Game.Def.superAbilityDefs;
			float agility = defs.rogueAgilityBaseIncrease + (_player.GetLevel() - 1) * defs.rogueAgilityGrowthIncrease;
			_agilityBonus = new RawAttributeBonus(Attrib.Agility, agility);
			_player.attributes.AddRawBonus(_agilityBonus);
		}

		public override void HandleTouch(Vector3 position)
		{
			if (!_player.IsAlive())
			{
				return;
			}

			base.HandleTouch(position);

			Projectile claw = ProjectileManager.CreateProjectile(ProjectileType.RavenClaw, _player.GetLevel(), _player.transform.position, _player, Vector2.up);
			if (claw != null)
			{
				claw.FindRandomTarget();
			}
			Game.CreateGenEffect(_player.transform.position, GenEffectType.RavenClawSwing, -1, _player.transform);
		}

		public override void SuperDeactivated()
		{
			if (_agilityBonus != null)
			{
				_player.attributes.RemoveRawBonus(_agilityBonus);
				_agilityBonus = null;
			}

			base.SuperDeactivated();
		}

		protected override void PlayExtraOutroEndEffects()
		{
			base.PlayExtraOutroEndEffects();

			Game.CreateGenEffect(_player.transform.position, GenEffectType.RogueSuperBurst, -1, _player.transform);
			Game.DelayedFunction(() =>
			{
				CameraController.MediumScreenShake();
			}, Game.Def.superAbilityDefs.rogueSuperFinishedCameraShakeDelay);
		}
	}
}
