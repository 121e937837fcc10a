using System;
using UnityEngine;

namespace CALNEVEL
{
	// The necromancer's flying spell book: it wanders over the road, casts the boss's spells when told to, now and
	// then swoops down on the player to bite, and is destroyed once the player has hit it hard enough.
	public class NecroHelper
	{
		public enum State
		{
			IDLE,
			CASTING,
			DEAD,
		}

		const float CAST_TIME = 0.5f;
		const float ARRIVE_DISTANCE = 0.05f;
		const float SWAY_ANGLE = 10f;

		public NecroHelperData data;
		public GenEffect visual;
		public State state;
		public int level;
		public float hp;

		Vector2 _goToPos;
		Vector2 _velocity;
		int _movesLeft;
		float _castTimer;
		float _swayTime;
		int _lastHitId = -1;
		Action _onCast;

		public NecroHelper(NecroHelperData data, Vector3 spawnPos, int level)
		{
			this.data = data;
			this.level = Mathf.Max(1, level);
			hp = data.hpBase + (this.level - 1) * data.hpGrowth;

			visual = Game.CreateGenEffect(spawnPos, GenEffectType.NecroBook);
			visual.tinySpriteMain.Highlight(Game.def.onShowHighlight);

			state = State.IDLE;
			_movesLeft = data.moveToPlayerCount;
			_goToPos = GetWanderPos();
		}

		Vector2 GetWanderPos()
		{
			Vector2 center = Game.player.centerWorldPos.AddOffset(data.wanderCenter);
			float halfWidth = data.wanderSize.x * 0.5f;
			float halfHeight = data.wanderSize.y * 0.5f;
			return center + new Vector2(UnityEngine.Random.Range(-halfWidth, halfWidth), UnityEngine.Random.Range(-halfHeight, halfHeight));
		}

		public void Tick(float dt)
		{
			if (state == State.DEAD)
			{
				return;
			}

			Vector2 pos = visual.transform.position;
			bool goingToPlayer = _movesLeft <= 0;
			float speed = goingToPlayer ? data.goToPlayerSpeed : data.wanderSpeed;
			float smoothTime = goingToPlayer ? data.goToPlayerSmoothTime : data.wanderSmoothTime;

			if (state != State.CASTING)
			{
				pos = Vector2.SmoothDamp(pos, _goToPos, ref _velocity, smoothTime, speed, dt);
				visual.transform.position = pos;
			}

			_swayTime += dt * data.wanderRotSpeed;
			visual.transform.rotation = Quaternion.Euler(0, 0, Mathf.Sin(_swayTime) * SWAY_ANGLE);

			CheckPlayerHits(pos);
			if (state == State.DEAD)
			{
				return;
			}

			if (state == State.CASTING)
			{
				_castTimer -= dt;
				if (_castTimer <= 0)
				{
					FinishCast();
				}
			}
			else if (Vector2.Distance(pos, _goToPos) <= ARRIVE_DISTANCE)
			{
				ArrivedAtGoToPos(pos);
			}
		}

		void ArrivedAtGoToPos(Vector2 pos)
		{
			if (_movesLeft > 0)
			{
				_movesLeft--;
				_goToPos = _movesLeft > 0 ? GetWanderPos() : Game.player.RandomPlayerLanePos().AddOffset(data.bitePosOffset);
				return;
			}

			// The book has reached the player's lane: bite, then go back to wandering.
			DamageData biteDamage = data.biteDamage.GetGrowthClone(level);
			Game.DamagePlayersInRadius(pos, data.biteRadius, null, biteDamage, () =>
			{
				visual.tinySpriteMain.Highlight(data.onDamageHighlight);
			});

			_movesLeft = data.moveToPlayerCount;
			_goToPos = GetWanderPos();
		}

		void CheckPlayerHits(Vector2 pos)
		{
			Vector2 colliderPos = pos.AddOffset(data.colliderOffset);
			if (!Game.HitWithPlayerWeapon(colliderPos, data.colliderRadius, _lastHitId, out _lastHitId))
			{
				return;
			}

			Player player = Game.player;
			hp -= Player.GetDamage(player.attributes, player.WeaponInst, player);
			visual.tinySpriteMain.Highlight(data.onDamageHighlight);
			Game.CreateGenEffect(colliderPos, GenEffectType.NecroBookPage);

			if (hp <= 0)
			{
				Kill();
				return;
			}

			// A hit breaks the spell the book is casting.
			if (state == State.CASTING)
			{
				_onCast = null;
				state = State.IDLE;
				CameraController.CameraShake(data.interuptShakeAmount, data.interuptShakeTime);
			}
		}

		public void Cast(Action onCast)
		{
			if (state != State.IDLE)
			{
				return;
			}

			state = State.CASTING;
			_onCast = onCast;
			_castTimer = CAST_TIME;
			visual.tinySpriteMain.Highlight(Game.Def.onActivateHighlight);
		}

		void FinishCast()
		{
			state = State.IDLE;
			Action onCast = _onCast;
			_onCast = null;
			if (onCast != null)
			{
				onCast();
			}
		}

		public void Kill()
		{
			if (state == State.DEAD)
			{
				return;
			}

			state = State.DEAD;
			_onCast = null;
			Game.CreateGenEffect(visual.transform.position, GenEffectType.NecroBookPage);
			GenEffect.IfNotNullKill(ref visual);
		}
	}
}
