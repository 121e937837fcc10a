using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// Raises tombstones under the monsters on screen, one after another; each one ruptures the ground it lands on.
	public class Tombstone : BattleEffect
	{
		const float SPAWN_INTERVAL = 0.2f;

		List<Monster> _targets;
		int _tombstonesLeft;
		float _spawnTimer;

		public Tombstone(Player playerSource, int level, int count, bool fromWeaponSpecial) : base(playerSource, level, fromWeaponSpecial)
		{
			_tombstonesLeft = Mathf.Max(1, count);
			_targets = GetRandomMonstersOnScreen(_tombstonesLeft);
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);

			_spawnTimer -= dt;
			if (_spawnTimer > 0)
			{
				return;
			}
			_spawnTimer = SPAWN_INTERVAL;

			Vector3 position = GetSpawnPosRelativeToPlayer(playerSource);
			while (_targets.Count > 0)
			{
				Monster target = _targets[0];
				_targets.RemoveAt(0);
				if (target.IsAlive())
				{
					position = target.Position;
					break;
				}
			}

			Game.SpawnBattleEffect(BattleEffectType.TombstoneRupture, playerSource, level, position, fromWeaponSpecial);

			_tombstonesLeft--;
			if (_tombstonesLeft <= 0)
			{
				dead = true;
			}
		}
	}
}
