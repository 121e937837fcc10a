using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// Spawns the player's projectiles and keeps them moving until they die or leave the screen.
	public static class ProjectileManager
	{
		public static List<Projectile> currentProjectiles = new List<Projectile>();

		public static Projectile CreateProjectile(ProjectileType type, int level, Vector3 position, Player playerSource, Vector2 direction = default(Vector2), float speed = 0f)
		{
			var defs = Game.def.projectileDefs;
			var def = defs.GetDef(type);
			if (def == null)
			{
				return null;
			}

			Projectile projectile = ObjectPooling.Spawn(defs.projectilePrefab, position, Quaternion.identity);
			projectile.Init(type, Mathf.Max(1, level), direction, speed > 0 ? speed : def.speed, playerSource);
			currentProjectiles.Add(projectile);
			return projectile;
		}

		// The fireball grows with the level: four sizes over the level range.
		public static Projectile CreateFireballProjectile(int level, Vector3 position, Player playerSource)
		{
			ProjectileType type = ProjectileType.Fireball1;
			if (level >= 75)
			{
				type = ProjectileType.Fireball4;
			}
			else if (level >= 50)
			{
				type = ProjectileType.Fireball3;
			}
			else if (level >= 25)
			{
				type = ProjectileType.Fireball2;
			}

			Projectile projectile = CreateProjectile(type, level, position, playerSource, Vector2.up);
			if (projectile != null)
			{
				projectile.FindRandomTarget();
			}
			return projectile;
		}

		public static void Tick(float deltaTime)
		{
			for (int i = 0; i < currentProjectiles.Count; i++)
			{
				Projectile projectile = currentProjectiles[i];
				if (!projectile.dead)
				{
					projectile.Tick(deltaTime);
				}

				if (projectile.dead)
				{
					Despawn(projectile);
					currentProjectiles.RemoveAt(i);
					i--;
				}
			}
		}

		public static void ClearProjectiles()
		{
			for (int i = 0; i < currentProjectiles.Count; i++)
			{
				Despawn(currentProjectiles[i]);
			}
			currentProjectiles.Clear();
		}

		static void Despawn(Projectile projectile)
		{
			if (projectile.destroyedCallback != null)
			{
				projectile.destroyedCallback();
				projectile.destroyedCallback = null;
			}
			ObjectPooling.Despawn(projectile);
		}
	}
}
