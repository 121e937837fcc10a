using UnityEngine;

namespace CALNEVEL
{
	// A wind spirit flies from the player in an arc and crashes into its target monster.
	public class Zephyr : BattleEffect
	{
		const float SPARKLE_INTERVAL = 0.08f;

		ZephyrData _data;
		Monster _target;
		GenEffect _zephyrEffect;
		DamageData _damageData;

		Vector2 _startPos;
		Vector2 _endPos;
		float _flightTime;
		float _flightHeight;
		float _currentTime;
		float _sparkleTimer;

		public Zephyr(Player playerSource, int level, Vector2 offset, Monster target, bool fromWeaponSpecial) : base(playerSource, level, fromWeaponSpecial)
		{
			_data = Game.Def.battleEffectDefs.zephyrData;
			_target = target;

			_damageData = _data.damageData.GetGrowthClone(this.level);
			_damageData.source = playerSource;
			_damageData.isWeaponSpecial = fromWeaponSpecial;

			_startPos = playerSource.CenterPos + _data.spawnPosOffset + offset;
			_endPos = target.Position.AddOffset(_data.damageOffset);
			_flightTime = UnityEngine.Random.Range(_data.flightTimeMin, _data.flightTimeMax);
			_flightHeight = UnityEngine.Random.Range(_data.flightHeightMin, _data.flightHeightMax);

			_zephyrEffect = Game.CreateGenEffect(_startPos, GenEffectType.Zephyr);
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);

			if (_target != null && _target.IsAlive())
			{
				_endPos = _target.Position.AddOffset(_data.damageOffset);
			}

			_currentTime += dt;
			float ratio = _flightTime > 0 ? Mathf.Clamp01(_currentTime / _flightTime) : 1f;
			float moveRatio = _data.flightMoveCurve != null ? _data.flightMoveCurve.Evaluate(ratio) : ratio;
			float heightRatio = _data.flightHeightCurve != null ? _data.flightHeightCurve.Evaluate(ratio) : Mathf.Sin(ratio * Mathf.PI);

			Vector2 pos = Vector2.LerpUnclamped(_startPos, _endPos, moveRatio);
			pos.y += heightRatio * _flightHeight;
			_zephyrEffect.transform.position = pos;

			_sparkleTimer -= dt;
			if (_sparkleTimer <= 0)
			{
				Game.CreateGenEffect(pos, GenEffectType.ZephyrSparkle);
				_sparkleTimer = SPARKLE_INTERVAL;
			}

			if (ratio >= 1f)
			{
				if (_target != null && _target.IsAlive())
				{
					_target.TakeDamage(_damageData);
				}
				dead = true;
			}
		}

		public override void Cleanup()
		{
			base.Cleanup();
			GenEffect.IfNotNullKill(ref _zephyrEffect);
			_target = null;
		}
	}
}
