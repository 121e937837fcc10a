using System.Collections;
using System.Collections.Generic;
using PRIDALIN;
using PRIDALIN.DQ2;
using UnityEngine;

namespace CALNEVEL
{
	// A fish swimming in the nook as a shadow under the water. It wanders until it sees a lure it likes in the water,
	// grows interested, comes to nibble, and at last bites; hooked, it fights the line as its fight curve says, tiring
	// while the player reels, until it is pulled ashore or gets away. Caught, it is the loot the player gets.
	public class Fish : MonoBehaviour, ILootDrop
	{
		const float NIBBLE_REACH = 0.15f;
		const float BACK_OFF_TIME = 0.6f;

		[System.NonSerialized]
		public Transform Fish_T;
		[System.NonSerialized]
		public Transform Sprite_T;
		[System.NonSerialized]
		public SpriteRenderer Sprite_SpriteRenderer;
		[System.NonSerialized]
		public TinyAnimator Sprite_TinyAnimator;

		[System.NonSerialized]
		public FishInstance basedFish;
		[System.NonSerialized]
		public FishBehavior state;
		[System.NonSerialized]
		public FleeingReason fledReason;
		[System.NonSerialized]
		public float strengthCache;

		FishDef _def;
		FishingBehaviorData _data;
		ItemInst _lootItem;
		float _health;
		Vector2 _velocity;
		float _angle;
		Vector2 _goal;
		float _interest;
		float _biteValue;
		float _stateTimer;
		float _nibbleTime;
		Vector3 _nibbleBobberPos;
		float _fightTime;
		bool _pulling;

		public static Fish SpawnFish(FishInstance fishInst)
		{
			Fish fish = ObjectPooling.Spawn(Game.def.fishingBehavior.fishPrefab, FishingManager.RandomLocationWithinCurrentFishingNook(), Quaternion.identity);
			fish.basedFish = fishInst;
			return fish;
		}

		void Awake()
		{
			Dictionary<string, Component> components;
			InstaFinderUtils.DicAll(gameObject, out components);
			Fish_T = InstaFinderUtils.SetField<Transform>("Fish", "Fish_T", components);
			Sprite_T = InstaFinderUtils.SetField<Transform>("Fish", "Sprite_T", components);
			Sprite_SpriteRenderer = InstaFinderUtils.SetField<SpriteRenderer>("Fish", "Sprite_SpriteRenderer", components);
			Sprite_TinyAnimator = InstaFinderUtils.SetField<TinyAnimator>("Fish", "Sprite_TinyAnimator", components);
		}

		// summoned fish fall from the sky into the water first
		public void SetContent(bool summoned)
		{
			_data = Game.def.fishingBehavior;
			_def = basedFish.Def;
			_lootItem = new ItemInst { itemDefId = _def.itemDefId, count = 1 };
			_health = _def.health;
			strengthCache = _def.strength;
			fledReason = FleeingReason.NotFleeing;
			_velocity = Vector2.zero;
			_angle = Random.Range(0f, 360f);
			_interest = 0f;
			_biteValue = 0f;
			_fightTime = 0f;
			_pulling = false;
			Sprite_TinyAnimator.ClearClips();
			_data.GetFishAnimation(_def.size).AssignAnimations(Sprite_TinyAnimator);
			SetAlpha(_data.submergeFadeAlpha);
			NewGoal();
			if (summoned)
			{
				state = FishBehavior.Still;
				StartCoroutine(FallInCR());
			}
			else
			{
				state = FishBehavior.Wander;
				Sprite_TinyAnimator.PlayAnimationName(FishAnimations.ANIM_WANDER);
			}
		}

		IEnumerator FallInCR()
		{
			TinyAnimationClip fall = _data.fallingFishSmall;
			TinyAnimationClip splash = _data.fallingFishSplashSmall;
			if (_def.size == FishSize.Large)
			{
				fall = _data.fallingFishLarge;
				splash = _data.fallingFishSplashLarge;
			}
			else if (_def.size == FishSize.Medium)
			{
				fall = _data.fallingFishMedium;
				splash = _data.fallingFishSplashMedium;
			}
			Sprite_TinyAnimator.AddClip("fall", fall);
			Sprite_TinyAnimator.AddClip("splash", splash);
			Sprite_TinyAnimator.PlayAnimationName("fall");
			SetAlpha(1f);
			float t = 0f;
			while (t < _data.fishFallTime)
			{
				t += Time.deltaTime;
				Sprite_T.localPosition = new Vector3(0f, Mathf.Lerp(_data.fishFallYOffset, 0f, Mathf.Clamp01(t / _data.fishFallTime)));
				yield return null;
			}
			Sprite_T.localPosition = Vector3.zero;
			Sprite_TinyAnimator.PlayAnimationName("splash", out TinyAnimationClip splashClip, true);
			yield return new WaitForSeconds(splashClip != null ? splashClip.TotalTime : 0f);
			SetAlpha(_data.submergeFadeAlpha);
			Sprite_TinyAnimator.PlayAnimationName(FishAnimations.ANIM_WANDER);
			state = FishBehavior.Wander;
		}

		void SetAlpha(float alpha)
		{
			Sprite_SpriteRenderer.color = new Color(1f, 1f, 1f, alpha);
		}

		void NewGoal()
		{
			_goal = FishingManager.RandomLocationWithinCurrentFishingNook();
		}

		Bobber TheBobber
		{
			get { return FishingManager.bobber; }
		}

		public void Tick(float dt)
		{
			if (Game.IsPaused())
			{
				return;
			}
			switch (state)
			{
				case FishBehavior.Wander:
					if (SwimTo(_goal, _data.baseSpeedFactor, dt) < _data.goalPointDistanceThreshold)
					{
						NewGoal();
					}
					if (TheBobber.CanSeeBobber(Fish_T.position, _angle) && LikesLure())
					{
						TheBobber.CaughtInterestOf(this);
						_interest = _data.noticeLureIntrigueBonus;
						state = FishBehavior.Baited;
					}
					break;
				case FishBehavior.Baited:
					TickBaited(dt);
					break;
				case FishBehavior.Nibbling:
				case FishBehavior.BackingOff:
					TickNibbling(dt);
					break;
				case FishBehavior.HookedFighting:
				case FishBehavior.HookedReeling:
					TickHooked(dt);
					break;
				case FishBehavior.Fleeing:
					TickFleeing(dt);
					break;
			}
			Sprite_T.localEulerAngles = new Vector3(0f, 0f, _angle);
		}

		// the fish hangs back near the lure, growing interested while the lure moves the way it likes
		void TickBaited(float dt)
		{
			if (!TheBobber.inWater || TheBobber.currentOccupier != this)
			{
				LoseInterest();
				return;
			}
			Vector2 bobberPos = TheBobber.Position();
			Vector2 lurk = bobberPos + ((Vector2)Fish_T.position - bobberPos).normalized * _data.interestedLurkDistance;
			SwimTo(lurk, _data.baseSpeedFactor, dt);

			bool likesMovement = _def.movementPreference == BobberMovementRates.Indifferent || (_def.movementPreference & TheBobber.CurrentMovementRate) != 0;
			LureInstance lure = FishingManager.GetCurrentLureInst();
			float lureIntrigue = lure != null && lure.lureDef != null ? lure.lureDef.intrigue : 1f;
			_interest += dt * ((likesMovement ? _def.curiosity * lureIntrigue : -_def.curiosity) + TheBobber.intrigueBonus);
			if (_interest <= 0f)
			{
				LoseInterest();
			}
			else if (_interest >= 1f)
			{
				if (Random.value * _data.loseInterestChanceThreshold > _def.curiosity)
				{
					LoseInterest();
				}
				else
				{
					state = FishBehavior.Nibbling;
					_nibbleTime = 0f;
					_biteValue = 0f;
					_nibbleBobberPos = TheBobber.Position();
				}
			}
		}

		// the fish comes in to nibble, backs off, and comes again, until it bites or gives up
		void TickNibbling(float dt)
		{
			_nibbleTime += dt;
			Vector3 bobberPos = TheBobber.Position();
			if (!TheBobber.inWater || _nibbleTime > _data.nibblingLoseInterestTime
				|| Vector2.Distance(bobberPos, _nibbleBobberPos) > _data.nibbleLoseInterestDistance)
			{
				LoseInterest();
				return;
			}
			if (state == FishBehavior.BackingOff)
			{
				Swim(((Vector2)(bobberPos - Fish_T.position)).normalized, _data.backAwaySpeedFactor, dt);
				if (Game.DecrementTimer(ref _stateTimer, dt))
				{
					state = FishBehavior.Nibbling;
				}
				return;
			}
			if (SwimTo(bobberPos, _data.nibblingSpeedFactor, dt) <= NIBBLE_REACH)
			{
				_biteValue += Random.Range(0f, 0.5f) + _biteValue * _data.compoundingBiteChance;
				if (_biteValue >= _data.biteThreshold)
				{
					Bite();
				}
				else
				{
					TheBobber.Nibbled();
					state = FishBehavior.BackingOff;
					_stateTimer = BACK_OFF_TIME;
				}
			}
		}

		void Bite()
		{
			_fightTime = 0f;
			_pulling = FightCurvePulls();
			state = _pulling ? FishBehavior.HookedFighting : FishBehavior.HookedReeling;
			SetAlpha(1f);
			Vector2 fromPlayer = Fish_T.position - Game.player.transform.position;
			if (fromPlayer.magnitude < _data.biteDistanceMinimum)
			{
				Fish_T.position = (Vector2)Game.player.transform.position + fromPlayer.normalized * _data.biteDistanceMinimum;
			}
			_goal = FightPoint();
			_stateTimer = _data.fightingPointChangeInterval;
			Sprite_TinyAnimator.PlayAnimationName(FishAnimations.ANIM_FIGHT);
			TheBobber.Bitten(_pulling);
		}

		bool FightCurvePulls()
		{
			if (Exhausted())
			{
				return false;
			}
			FishCurve curve = _data.GetFishCurveById(_def.fightCurveId);
			if (curve == null || curve.curve == null || curve.curve.length == 0)
			{
				return true;
			}
			float length = curve.curve.keys[curve.curve.length - 1].time;
			return curve.curve.Evaluate(length > 0f ? _fightTime % length : 0f) > 0.5f;
		}

		// a point away from the player the fish fights toward
		Vector2 FightPoint()
		{
			Vector2 away = ((Vector2)(Fish_T.position - Game.player.transform.position)).normalized;
			Vector2 side = new Vector2(-away.y, away.x) * Random.Range(-1f, 1f);
			return FishingManager.worldBounds.ClampedPositionInBounds((Vector2)Fish_T.position + (away + side) * _data.interestedLurkDistance);
		}

		void TickHooked(float dt)
		{
			if (TheBobber.bite)
			{
				_fightTime += dt;
				bool pulling = FightCurvePulls();
				if (pulling != _pulling)
				{
					_pulling = pulling;
					state = pulling ? FishBehavior.HookedFighting : FishBehavior.HookedReeling;
					TheBobber.Wrangle(pulling);
				}
			}
			if (_pulling)
			{
				if (Game.DecrementTimer(ref _stateTimer, dt))
				{
					_goal = FightPoint();
					_stateTimer = _data.fightingPointChangeInterval;
				}
				SwimTo(_goal, _data.fishEffortSpeed, dt, _data.fishFightRotationDrag);
				Sprite_TinyAnimator.speed = _data.fightingAnimSpeed;
				Vector2 toFish = Fish_T.position - Game.player.transform.position;
				float angle = Mathf.Atan2(toFish.y, toFish.x) * Mathf.Rad2Deg;
				if (angle > _data.rightAngleThreshold)
				{
					Game.player.PlayAnimation(PlayerAnimations.fishing_fight_left.ToString());
				}
				else if (angle < _data.leftAngleThreshold)
				{
					Game.player.PlayAnimation(PlayerAnimations.fishing_fight_right.ToString());
				}
			}
			else
			{
				_velocity *= Mathf.Clamp01(1f - _data.fishDrag * dt);
				Sprite_TinyAnimator.speed = _data.hookedNotFightingAnimSpeed;
			}
			TheBobber.Bobber_T.position = Fish_T.position;
			if (FishDistance() > _data.reelDistanceMaximum)
			{
				Flee(FleeingReason.TooFar);
			}
		}

		void TickFleeing(float dt)
		{
			Vector2 away = ((Vector2)(Fish_T.position - Game.player.transform.position)).normalized;
			Swim(away, _data.fishEffortSpeed, dt);
			float fade = _data.submergeFadeTime > 0f ? Mathf.Clamp01(_stateTimer / _data.submergeFadeTime) : 0f;
			SetAlpha(Sprite_SpriteRenderer.color.a * fade);
			if (Game.DecrementTimer(ref _stateTimer, dt))
			{
				FishingManager.FledFish(this);
				ObjectPooling.Despawn(this);
			}
		}

		// moves toward the point; returns the distance left
		float SwimTo(Vector2 point, float speedFactor, float dt, float rotationDrag = -1f)
		{
			Vector2 toPoint = point - (Vector2)Fish_T.position;
			Swim(toPoint.normalized, speedFactor, dt, rotationDrag);
			return toPoint.magnitude;
		}

		void Swim(Vector2 direction, float speedFactor, float dt, float rotationDrag = -1f)
		{
			float topSpeed = _data.fishTopSpeed * _def.speed * Mathf.Abs(speedFactor);
			_velocity += direction * Mathf.Sign(speedFactor) * _data.fishAcceleration * dt;
			if (_velocity.magnitude > topSpeed)
			{
				_velocity = _velocity.normalized * topSpeed;
			}
			_velocity *= Mathf.Clamp01(1f - _data.fishDrag * dt);
			Vector2 move = (_velocity + FishingManager.current * _data.fishCurrentReduction) * dt;
			Fish_T.position = FishingManager.worldBounds.ClampedPositionInBounds(Fish_T.position + (Vector3)move);
			if (_velocity.sqrMagnitude > 0.0001f)
			{
				float drag = rotationDrag >= 0f ? rotationDrag : _data.fishRotationDrag;
				float turnSpeed = _data.fishRotationTopSpeed * Mathf.Clamp01(1f - drag * dt);
				float turn = Mathf.DeltaAngle(_angle, Mathf.Atan2(_velocity.y, _velocity.x) * Mathf.Rad2Deg);
				_angle += Mathf.Clamp(turn, -turnSpeed * dt, turnSpeed * dt);
			}
			if (state == FishBehavior.Wander || state == FishBehavior.Baited)
			{
				Sprite_TinyAnimator.speed = Mathf.Max(_data.minimumWanderAnimSpeed, topSpeed > 0f ? _velocity.magnitude / topSpeed : 0f);
			}
		}

		bool LikesLure()
		{
			LureInstance lure = FishingManager.GetCurrentLureInst();
			return _def.preferredLureIds.Count == 0 || (lure != null && _def.preferredLureIds.Contains(lure.defId));
		}

		void LoseInterest()
		{
			if (TheBobber.currentOccupier == this)
			{
				TheBobber.LostInterest();
			}
			_interest = 0f;
			state = FishBehavior.Wander;
			NewGoal();
		}

		// the lure was changed: a fish drawn to the old one may not like the new one
		public void RecheckBobberLurePreference()
		{
			if ((state == FishBehavior.Baited || state == FishBehavior.Nibbling || state == FishBehavior.BackingOff) && !LikesLure())
			{
				LoseInterest();
			}
		}

		// the bobber splashed down close by: the fish darts off, a little tired by the fright
		public void StartleCheck()
		{
			if (state != FishBehavior.Wander && state != FishBehavior.Still)
			{
				return;
			}
			Vector2 fromBobber = Fish_T.position - TheBobber.Position();
			if (fromBobber.magnitude <= _data.bobberLandStartleRadius)
			{
				_health = Mathf.Max(0f, _health - _def.health * _data.fishStartleHealthHit);
				_goal = FishingManager.worldBounds.ClampedPositionInBounds((Vector2)Fish_T.position + fromBobber.normalized * _data.interestedLurkDistance * 2f);
				_velocity = fromBobber.normalized * _data.fishTopSpeed * _def.speed;
			}
		}

		public Vector3 HpBarPosition()
		{
			return Fish_T.position + Vector3.up * _data.fishHpBarOffset;
		}

		public float FishDistance()
		{
			return Vector2.Distance(Fish_T.position, Game.player.transform.position);
		}

		public bool Exhausted()
		{
			return _health <= 0f;
		}

		// the player struck right at the bite
		public void BonusBite()
		{
			_health -= _def.health * _data.firstBiteBonus;
		}

		// the player reels: the fish is drawn in, slowly while it pulls, and tires
		public void GetReeledIn(float dt)
		{
			if (_pulling)
			{
				_health -= dt;
			}
			float speed = _data.bobberReelInSpeed * (_pulling ? _data.reelInSpeedFactor : 1f);
			Vector2 toPlayer = ((Vector2)(Game.player.transform.position - Fish_T.position)).normalized;
			Fish_T.position = Fish_T.position + (Vector3)(toPlayer * speed * dt);
		}

		public void GetCaught()
		{
			state = FishBehavior.Still;
			FishingManager.CaughtFish(this);
			ObjectPooling.Despawn(this);
		}

		public void Flee(FleeingReason reason)
		{
			if (state == FishBehavior.Fleeing)
			{
				return;
			}
			if (TheBobber.currentOccupier == this && !TheBobber.bite)
			{
				TheBobber.LostInterest();
			}
			fledReason = reason;
			state = FishBehavior.Fleeing;
			_stateTimer = _data.submergeFadeTime;
			Sprite_TinyAnimator.PlayAnimationName(FishAnimations.ANIM_COAST);
		}

		// ILootDrop: a caught fish is its fish item
		public LootDropType GetLootDropType()
		{
			return LootDropType.Fish;
		}

		public void Initialize()
		{
			_lootItem.Initialize();
		}

		public string GetLootDropName()
		{
			return _lootItem.GetLootDropName();
		}

		public UILabelColorType GetLootDropNameColorType()
		{
			return _lootItem.GetLootDropNameColorType();
		}

		public UILabelStrokeType GetLootDropNameStrokeType()
		{
			return _lootItem.GetLootDropNameStrokeType();
		}

		public string GetLootDropIconSpriteName()
		{
			return _lootItem.GetLootDropIconSpriteName();
		}

		public string GetLootDropMiniLootName()
		{
			return _lootItem.GetLootDropMiniLootName();
		}

		public Sprite ExtractSpriteInst()
		{
			return _lootItem.ExtractSpriteInst();
		}

		public Rarity GetLootDropRarity()
		{
			return _lootItem.GetLootDropRarity();
		}

		public UIAtlas GetLootDropBigIconAtlas()
		{
			return _lootItem.GetLootDropBigIconAtlas();
		}

		public string GetLootDropBigIconSpriteName()
		{
			return _lootItem.GetLootDropBigIconSpriteName();
		}

		public Color GetLootDropNameColor()
		{
			return _lootItem.GetLootDropNameColor();
		}

		public Color GetLootDropNameEffectColor()
		{
			return _lootItem.GetLootDropNameEffectColor();
		}
	}
}
