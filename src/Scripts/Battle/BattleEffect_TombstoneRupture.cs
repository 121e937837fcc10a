using UnityEngine;

namespace CALNEVEL
{
	// A tombstone bursts out of the ground and hurts the monsters around it.
	public class TombstoneRupture : BattleEffect
	{
		TombstoneData _data;
		GenEffect _tombstoneEffect;
		Vector3 _position;
		float _damageTimer;

		public TombstoneRupture(Player playerSource, int level, Vector3 position, bool fromWeaponSpecial) : base(playerSource, level, fromWeaponSpecial)
		{
			_data = Game.Def.battleEffectDefs.tombstoneData;
			_position = position;
			_damageTimer = _data.damageTime;

			_tombstoneEffect = Game.CreateGenEffect(position, GenEffectType.Tombstone);
			_tombstoneEffect.finishedCallback = TombstoneFinished;
			Game.CreateRandomPebble(position, 3);
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);

			if (_damageTimer <= 0)
			{
				dead = _tombstoneEffect == null;
				return;
			}

			_damageTimer -= dt;
			if (_damageTimer <= 0)
			{
				DamageData damage = _data.damageData.GetGrowthClone(level);
				damage.source = playerSource;
				damage.isWeaponSpecial = fromWeaponSpecial;
				Game.DamageMonstersInRadius(_position.AddOffset(_data.damageOffset), damage);
				CameraController.TinyScreenShake();
			}
		}

		void TombstoneFinished()
		{
			GenEffect.IfNotNullKill(ref _tombstoneEffect);
		}

		public override void Cleanup()
		{
			base.Cleanup();
			GenEffect.IfNotNullKill(ref _tombstoneEffect);
		}
	}
}
