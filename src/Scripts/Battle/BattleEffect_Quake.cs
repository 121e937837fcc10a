using UnityEngine;

namespace CALNEVEL
{
	// Ruptures the ground under the monsters on screen (or ahead of the player), one rupture after another.
	public class Quake : BattleEffect
	{
		const float RUPTURE_INTERVAL = 0.15f;

		int _rupturesLeft;
		float _ruptureTimer;

		public Quake(Player playerSource, int level, int numRuptures, bool fromWeaponSpecial) : base(playerSource, level, fromWeaponSpecial)
		{
			_rupturesLeft = Mathf.Max(1, numRuptures);
			CameraController.MediumScreenShake();
			Audio.PlaySequence(Game.Def.battleEffectDefs.quakeData.soundSequence);
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);

			_ruptureTimer -= dt;
			if (_ruptureTimer > 0)
			{
				return;
			}
			_ruptureTimer = RUPTURE_INTERVAL;

			Monster monster = ActorFactory.RandomActiveMonsterOnScreen(m => m.IsAlive());
			Vector3 position = monster != null ? monster.Position : GetSpawnPosRelativeToPlayer(playerSource);
			Game.SpawnBattleEffect(BattleEffectType.EarthRupture, playerSource, level, position, fromWeaponSpecial);

			_rupturesLeft--;
			if (_rupturesLeft <= 0)
			{
				dead = true;
			}
		}
	}
}
