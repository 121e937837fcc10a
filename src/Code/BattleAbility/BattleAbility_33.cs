using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// Multi Targeting: throws a shadow knife at each of several monsters.
	public class BattleAbility_33 : BattleAbility
	{
		public override void Use(bool freeCast = false)
		{
			base.Use(freeCast);
			_player.PlayAnimation("shadow_knives", true, 1f);

			List<Monster> monsters = null;
			ActorFactory.TryGetActiveMonsterCollection(ref monsters, monster => monster.IsAlive());
			int count = Mathf.Max(1, (int)GetValue(0));
			for (int i = 0; i < count; i++)
			{
				Projectile knife = ProjectileManager.CreateProjectile(ProjectileType.ShadowKnive, ProjectileLevel, _player.transform.position, _player, Vector2.up);
				if (knife != null && monsters.Count > 0)
				{
					knife.SetTarget(monsters[i % monsters.Count]);
				}
			}
		}

		public override void DisableAbility()
		{
			AbilityDone();
		}
	}
}
