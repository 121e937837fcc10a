using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PRIDALIN;

namespace CALNEVEL
{
	public partial class Player : Actor
	{
		const float AP_GAIN_DISTANCE = 25f;
		const float SHIELD_GAIN_DISTANCE = 100f;
		const float JUMP_GRAVITY = 20f;
		const int TRIPLE_STRIKE_EXTRA_SWINGS = 2;

		#region Status effects

		public StatusEffect GetFirstStatusEffectOfType(StatusEffectType type)
		{
			List<StatusEffect> effects = GetStatusEffectsOfType(type);
			return effects.Count > 0 ? effects[0] : null;
		}

		public Dictionary<StatusEffectType, List<StatusEffect>> GetAllStatusEffects()
		{
			return AllStatusEffects;
		}

		public void RemoveAllNegativeStatusEffects()
		{
			List<StatusEffectType> negativeTypes = GetNegativeStatusEffectTypes();
			for (int i = 0; i < negativeTypes.Count; i++)
			{
				RemoveStatusEffectType(negativeTypes[i]);
			}
		}

		public void RemoveRandomNegativeStatusEffect()
		{
			List<StatusEffectType> negativeTypes = GetNegativeStatusEffectTypes();
			if (negativeTypes.Count > 0)
			{
				RemoveStatusEffectType(negativeTypes[UnityEngine.Random.Range(0, negativeTypes.Count)]);
			}
		}

		List<StatusEffectType> GetNegativeStatusEffectTypes()
		{
			List<StatusEffectType> negativeTypes = new List<StatusEffectType>();
			foreach (KeyValuePair<StatusEffectType, List<StatusEffect>> pair in AllStatusEffects)
			{
				if (pair.Value.Count > 0 && !pair.Value[0].def.isPositive)
				{
					negativeTypes.Add(pair.Key);
				}
			}
			return negativeTypes;
		}

		#endregion

		#region Lanes and path

		public void PlayerPositionOnPath(LanePosition lanePos, LanePosition targetLanePos, out float progress, out Vector3 worldPos, float laneTransitionProgress = 0f)
		{
			Map.PlayerPathPosition(onSection, lanePos, targetLanePos, distanceOnSection, out progress, out worldPos, laneTransitionProgress);
		}

		public void GetPlayerLanePositions(out Vector3 leftWorldPos, out Vector3 centerWorldPos, out Vector3 rightWorldPos)
		{
			float progress;
			PlayerPositionOnPath(LanePosition.LeftLane, LanePosition.LeftLane, out progress, out leftWorldPos);
			PlayerPositionOnPath(LanePosition.CenterLane, LanePosition.CenterLane, out progress, out centerWorldPos);
			PlayerPositionOnPath(LanePosition.RightLane, LanePosition.RightLane, out progress, out rightWorldPos);
		}

		// The points half way between the center lane and each of the outer lanes.
		public void GetPlayerMidLanes(out Vector2 left, out Vector2 right)
		{
			Vector3 leftLane, centerLane, rightLane;
			GetPlayerLanePositions(out leftLane, out centerLane, out rightLane);
			left = Vector2.Lerp(leftLane, centerLane, 0.5f);
			right = Vector2.Lerp(centerLane, rightLane, 0.5f);
		}

		public Vector3 RandomPlayerLanePos()
		{
			Vector3 leftLane, centerLane, rightLane;
			GetPlayerLanePositions(out leftLane, out centerLane, out rightLane);
			switch (UnityEngine.Random.Range(0, 3))
			{
				case 0: return leftLane;
				case 1: return centerLane;
			}
			return rightLane;
		}

		public Vector3 RandomPlayerOutsideLanePos()
		{
			Vector3 leftLane, centerLane, rightLane;
			GetPlayerLanePositions(out leftLane, out centerLane, out rightLane);
			return Utils.Random.Bool() ? leftLane : rightLane;
		}

		public float PlayerDistanceLeftOnSection()
		{
			if (onSection == null || onSection.currentPath == null)
			{
				return 0f;
			}
			return onSection.LengthOfCenterLanePath() - distanceOnSection;
		}

		#endregion

		#region Movement

		// Walks the player along the current section's path, finishes lane swaps and pays out the distance bonuses.
		void WalkOnPath(float dt)
		{
			if (state == PlayerState.SwitchingLanes)
			{
				_currentLaneTransitionTime += dt;
			}

			float ratioTarget;
			MovePlayer(dt, out ratioTarget, out finalVelocity);

			if (state == PlayerState.SwitchingLanes && _currentLaneTransitionTime >= LANE_TRANSITION_TIME)
			{
				currentLane = _targetLane;
				_currentLaneTransitionTime = 0f;
				state = PlayerState.Alive;
				if (OnFinishLaneSwap != null)
				{
					OnFinishLaneSwap();
				}
			}

			float moved = finalVelocity * dt;
			if (moved > 0)
			{
				Game.currentStats.distance += moved;
				GainDistanceBonuses(moved);
			}

			if (InOutpost && reachedOutpostCenter && leavingOutpost)
			{
				reachedOutpostCenter = false;
				ContinueWalking();
				if (OnOutpostLeave != null)
				{
					OnOutpostLeave();
				}
			}
		}

		void GainDistanceBonuses(float moved)
		{
			_restorationSkillDistanceTicker += moved;
			while (_restorationSkillDistanceTicker >= RESTORATION_SKILL_DISTANCE)
			{
				_restorationSkillDistanceTicker -= RESTORATION_SKILL_DISTANCE;
				float restoration = GetAttributeValue(Attrib.Restoration);
				if (restoration > 0)
				{
					HealHP(restoration, false);
				}
			}

			apGainEvery25m += moved;
			while (apGainEvery25m >= AP_GAIN_DISTANCE)
			{
				apGainEvery25m -= AP_GAIN_DISTANCE;
				float apGain = GetAttributeValue(Attrib.ApGainEvery25m);
				if (apGain > 0)
				{
					ModifyAP(apGain);
				}
			}

			shieldGainEvery100m += moved;
			while (shieldGainEvery100m >= SHIELD_GAIN_DISTANCE)
			{
				shieldGainEvery100m -= SHIELD_GAIN_DISTANCE;
				float shieldGain = GetAttributeValue(Attrib.GainShieldEvery100m);
				if (shieldGain > 0)
				{
					currentShield += shieldGain;
					maxShield = Mathf.Max(maxShield, currentShield);
				}
			}
		}

		// Speeds up (or slows down) by the current acceleration, slowed by the monsters close by, the ground and
		// anything stopping the scene, then moves the player that far along the path of its lane.
		void MovePlayer(float dt, out float ratioTarget, out float velocity)
		{
			walkVelocity = Mathf.Clamp(walkVelocity + currentAcceleration * dt, 0f, maxPlayerSpeed);

			float slow = GetMonsterModifier(dt) + MapSection.GetSpeedModifierFromTile(currentGroundTile);
			float speedModifier = Mathf.Max(0f, 1f + GetAttributeValue(Attrib.MoveSpeedModifier) / 100f);
			velocity = walkVelocity * (1f - Mathf.Clamp01(slow)) * speedModifier * (1f - Mathf.Clamp01(_sceneStoppingForce));
			if (isSleepingOrStunned)
			{
				velocity = 0f;
			}

			ratioTarget = maxPlayerSpeed > 0 ? velocity / maxPlayerSpeed : 0f;

			if (onSection == null)
			{
				return;
			}

			distanceOnSection += velocity * dt;
			EnterNextSectionIfPast();

			float laneProgress = state == PlayerState.SwitchingLanes ? Mathf.Clamp01(_currentLaneTransitionTime / LANE_TRANSITION_TIME) : 0f;
			LanePosition targetLane = state == PlayerState.SwitchingLanes ? _targetLane : currentLane;
			float progress;
			Vector3 worldPos;
			PlayerPositionOnPath(currentLane, targetLane, out progress, out worldPos, laneProgress);
			transform.position = worldPos;
		}

		// Past the end of its section the player walks on into the next one (a camera transition hands the player over itself).
		void EnterNextSectionIfPast()
		{
			float length = onSection.LengthOfCenterLanePath();
			MapSection next = Map.nextSection;
			if (distanceOnSection <= length || next == null || next == onSection || Map.currentInTransition != CameraTransition.None)
			{
				return;
			}
			MapNodeDef previousNode = onSection.currentNode;
			distanceOnSection -= length;
			onSection = next;
			HandleAreaTransition(previousNode);
			if (onSection.currentNode.nodeType == MapNodeType.Outpost)
			{
				EnterOutpost();
			}
		}

		// Throws the player up in the air (by a monster's knock-up); the tick brings them back down.
		public void Jump(float height)
		{
			if (height <= 0)
			{
				return;
			}

			airborne = true;
			currentJumpAirTime = 0f;
			currentJumpHeightMax = height;
			currentJumpAirTimeMax = 2f * Mathf.Sqrt(2f * height / JUMP_GRAVITY);
		}

		public void SetTrailType(FootStepType type, int variant)
		{
			footStepType = type;
			footStepVariant = variant;
		}

		#endregion

		#region Actions

		public void MadeNoise()
		{
			if (OnNoiseMade != null)
			{
				OnNoiseMade();
			}
		}

		// Swings the weapon. The follow-up swings of a double or triple strike come with doubleStrike / tripleStrike;
		// forced swings (cutscenes, abilities) skip the checks for an ability or a swing in progress.
		public void UseWeapon(bool doubleStrike = false, bool forced = false, bool tripleStrike = false)
		{
			if (!IsAlive() || isSleepingOrStunned)
			{
				return;
			}

			if (state != PlayerState.Alive && state != PlayerState.SwitchingLanes && state != PlayerState.Block)
			{
				return;
			}

			bool followUp = doubleStrike || tripleStrike;
			if (!forced && !followUp && (_currentAbility != null || IsAttacking))
			{
				return;
			}

			if (state == PlayerState.Block)
			{
				EndBlock();
			}

			string anim = weaponSwingId % 2 == 0 ? ANIM_Attack : ANIM_attack_2;
			weaponSwingId++;

			float speedMultiplier = 1f;
			TinyAnimationClip clip;
			GearInstance weapon = WeaponInst ?? PlayerManager.GetUnarmedGearInst();
			if (weapon != null && Body_TinyAnimator.clips.TryGetValue(anim, out clip))
			{
				speedMultiplier = clip.TotalTime / GetAttackTime(attributes, weapon);
			}

			this.PlayAnimation(anim, true, speedMultiplier);
			SetWeaponColliderInfo(anim, DamageMonster);
			_isNormalAttack = true;

			UseAttack();
			CheckAttackEffects();

			if (!followUp)
			{
				if (Utils.Random.PassesRandomRoll(GetAttributeValue(Attrib.DoubleStrikeChance)))
				{
					_isDoubleStriking = true;
				}
				else if (Utils.Random.PassesRandomRoll(GetAttributeValue(Attrib.TripleStrikeChance)))
				{
					_tripleStrikeSwingsLeft = TRIPLE_STRIKE_EXTRA_SWINGS;
				}
			}
		}

		// Raises the guard for as long as the guard animation lasts. Blocking while casting keeps the cast animation.
		public void Block(bool fromAbility = false)
		{
			if (!IsAlive() || isSleepingOrStunned || _blockCooldownTime > 0 || state == PlayerState.Block || state == PlayerState.SwitchingLanes)
			{
				return;
			}

			TinyAnimationClip guardClip;
			if (!Body_TinyAnimator.clips.TryGetValue(ANIM_guard, out guardClip))
			{
				return;
			}

			if (!fromAbility)
			{
				if (_currentAbility != null || IsAttacking)
				{
					return;
				}
				this.PlayAnimation(ANIM_guard, true);
			}

			state = PlayerState.Block;
			_blockActiveTime = guardClip.TotalTime;

			GenEffect.IfNotNullKill(ref _guardDisappear);
			GenEffect.IfNotNullKill(ref _guard);
			GenEffect.IfNotNullKill(ref _guardLoop);
			Vector3 guardPos = transform.position + guardPosOffset;
			_guard = Game.CreateGenEffect(guardPos, GenEffectType.Guard, -1, transform);
			_guard.finishedCallback = () =>
			{
				GenEffect.IfNotNullKill(ref _guard);
				if (state == PlayerState.Block)
				{
					_guardLoop = Game.CreateGenEffect(transform.position + guardPosOffset, GenEffectType.Guard_loop, -1, transform);
				}
			};

			MadeNoise();
		}

		void UpdateBlockTimers(float dt)
		{
			if (_blockCooldownTime > 0)
			{
				_blockCooldownTime = Mathf.Max(0f, _blockCooldownTime - dt);
			}

			if (_blockActiveTime > 0)
			{
				_blockActiveTime -= dt;
				if (_blockActiveTime <= 0)
				{
					EndBlock();
				}
			}
		}

		void EndBlock()
		{
			_blockActiveTime = 0f;
			_blockCooldownTime = Game.Def.blockCooldownTime;
			if (state == PlayerState.Block)
			{
				state = PlayerState.Alive;
			}

			GenEffect.IfNotNullKill(ref _guard);
			GenEffect.IfNotNullKill(ref _guardLoop);
			if (_guardDisappear == null)
			{
				_guardDisappear = Game.CreateGenEffect(transform.position + guardPosOffset, GenEffectType.Guard_disappear, -1, transform);
				_guardDisappear.finishedCallback = () => GenEffect.IfNotNullKill(ref _guardDisappear);
			}
		}

		// Lets go of the weapon special being charged.
		public void UseSpecialAttack()
		{
			if (specialAttack != null && specialAttack.active && !specialAttack.stoppedSpecial)
			{
				specialAttack.EndHoldingSpecial();
				MadeNoise();
			}
		}

		public bool CantUseTool()
		{
			return battleTool == null || battleTool.toolInst == null || battleTool.GetCooldownPercent() > 0
				|| !IsAlive() || isSleepingOrStunned || OnSpecialNode || IsSuperActive();
		}

		#endregion

		#region Animation

		public string CurrentAnimation
		{
			get { return Body_TinyAnimator.CurrentAnimation; }
		}

		public bool InRunAnimation
		{
			get { return CurrentAnimation == ANIM_Run && finalVelocity > 0; }
		}

		public bool InIdleAnimation
		{
			get
			{
				string anim = CurrentAnimation;
				return anim == ANIM_Idle || anim == ANIM_FrontIdle || anim == currentIdleAnimName || (anim == ANIM_Run && finalVelocity <= 0);
			}
		}

		#endregion
	}
}
