using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// A twister that sweeps across the road ahead of the player, dragging the monsters it catches and grinding them.
	public class SandStorm : BattleEffect
	{
		const float SWEEP_SPEED = 1.5f;
		const float SWEEP_WIDTH = 1.5f;
		const float PULL_SPEED = 3f;
		static readonly Vector2 OFFSET_FROM_PLAYER = new Vector2(0, 4);

		SandStormData _data;
		DamageData _damageData;
		GenEffect _twisterEffect;
		List<Monster> _caughtMonsters = new List<Monster>();

		float _gravitationRadius;
		float _currentDuration;
		float _damageTimer;
		float _sweepTime;

		public SandStorm(Player playerSource, int level, bool fromWeaponSpecial) : base(playerSource, level, fromWeaponSpecial)
		{
			_data = Game.Def.battleEffectDefs.sandStormData;

			float sizeOffset = (this.level - 1) * _data.damageRadiusGrowth;
			_damageData = GetDamageData(_data.damageData, _data.damageBase, _data.damageGrowth);
			_damageData.minimumRadius += sizeOffset;
			_damageData.maximumRadius += sizeOffset;

			_gravitationRadius = _data.gravitationRadiusBase + (this.level - 1) * _data.gravitationRadiusGrowth;
			_currentDuration = _data.durationBase + (this.level - 1) * _data.durationGrowth;
			_damageTimer = _data.damageRate;

			_twisterEffect = Game.CreateGenEffect(GetTwisterPosition(), GenEffectType.SandStormTwister);
			Audio.PlaySequence(_data.soundSequence);
		}

		Vector2 GetTwisterPosition()
		{
			Vector2 pos = playerSource.transform.position.AddOffset(OFFSET_FROM_PLAYER);
			pos.x += Mathf.Sin(_sweepTime * SWEEP_SPEED) * SWEEP_WIDTH;
			return pos;
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);

			_sweepTime += dt;
			Vector2 twisterPos = GetTwisterPosition();
			_twisterEffect.transform.position = twisterPos;

			// Forget the monsters that died or got away.
			for (int i = _caughtMonsters.Count - 1; i >= 0; i--)
			{
				Monster caught = _caughtMonsters[i];
				if (!caught.IsAlive() || Vector2.Distance(caught.ColliderCirclePosition, twisterPos) > _gravitationRadius + caught.circleCollider.radius)
				{
					caught.positionContrained = false;
					_caughtMonsters.RemoveAt(i);
				}
			}

			List<Monster> monsters = ActorFactory.currentOnScreenMonsters;
			for (int i = 0; i < monsters.Count; i++)
			{
				Monster m = monsters[i];
				if (!m.IsAlive() || m.inSpecial || m.inSummonCycle || m.IsBoss || m.positionContrained || _caughtMonsters.Contains(m))
				{
					continue;
				}

				if (Vector2.Distance(m.ColliderCirclePosition, twisterPos) <= _gravitationRadius + m.circleCollider.radius)
				{
					m.positionContrained = true;
					_caughtMonsters.Add(m);
				}
			}

			// Drag the caught monsters into the twister.
			for (int i = 0; i < _caughtMonsters.Count; i++)
			{
				Monster caught = _caughtMonsters[i];
				Vector2 target = twisterPos - caught.circleCollider.offset;
				float step = PULL_SPEED * dt * caught.monsterDef.knockbackMultiplier;
				caught.transform.position = Vector2.MoveTowards(caught.transform.position, target, step);
			}

			_damageTimer -= dt;
			if (_damageTimer <= 0)
			{
				Game.DamageMonstersInRadius(twisterPos, _damageData);
				_damageTimer = _data.damageRate;
			}

			_currentDuration -= dt;
			if (_currentDuration <= 0)
			{
				ReleaseMonsters();
				dead = true;
			}
		}

		void ReleaseMonsters()
		{
			for (int i = 0; i < _caughtMonsters.Count; i++)
			{
				_caughtMonsters[i].positionContrained = false;
			}
			_caughtMonsters.Clear();
		}

		public override void Cleanup()
		{
			base.Cleanup();
			ReleaseMonsters();
			GenEffect.IfNotNullKill(ref _twisterEffect);
		}
	}
}
