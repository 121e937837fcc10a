/*
 * Animates a thrown bomb along a fixed half-second arc, then detonates it. A spawner calls SetData
 * to set the start point, end offset, player and callbacks, and may then call one of the damage
 * setters. Each frame, Update moves the bomb, its shadow and its trail until the timer reaches
 * THROW_TIME. BombThrowDone then scales damage and radius from player attributes, damages
 * monsters, plays effects, despawns the object and fires the explosion callback once.
 */
using UnityEngine;
using System;

using CALNEVEL.Utils;

namespace CALNEVEL
{
	public class BattleItemBomb : MonoBehaviour
	{
		const float THROW_TIME = 0.5f;

		[SerializeField]
		public BattleItemType battleItemType;

		[SerializeField]
		public AnimationCurve bombCurve;

		[SerializeField]
		public ActorShadowType shadowType;

		[SerializeField]
		public AnimationCurve shadowCurve;

		[SerializeField]
		public DamageData damageData;

		[SerializeField]
		public float minRotationSpeed = 180;

		[SerializeField]
		public float maxRotationSpeed = 540;

		[SerializeField]
		public float throwTime;

		[SerializeField]
		public EffectType explosionEffect;

		[SerializeField]
		public ParticleTrail trail;

		/// <summary>
		/// Base damage before attribute scaling. Awake takes it from the item definition's value1,
		/// and either damage setter can override it.
		/// </summary>
		private float _explosionDamage = 0;
		/// <summary>
		/// Flat amount added to both damage radii before the range multiplier is applied.
		/// </summary>
		private float _radiusIncrease = 0;
		private GameObject _shadow;
		private Vector3 _startPosition;
		/// <summary>
		/// Offsets relative to the spawn x and the player's head y. SpawnBomb passes a zero start
		/// offset and an end offset of (0, throwDistance, 0).
		/// </summary>
		private Vector3 _startOffset;
		private Vector3 _bombEndPos;
		/// <summary>
		/// Elapsed seconds in the current throw; SetData and detonation both reset it to 0.
		/// </summary>
		private float _throwTime;
		/// <summary>
		/// Trail countdowns: the delay holds back the first emission, then the emit timer spaces
		/// emissions emitRate seconds apart.
		/// </summary>
		private float _curTrailEmitTime;
		private float _curTrailEmitDelayTime;
		private float _randomRotationSpeed;
		private float _currentRotation;
		private Player _player;
		private Action<Vector3> _explosionCallback;
		private Action<Monster> _damagedMonsterCallback;
		private Transform _transform;
		private Transform _trailTransform;

		/// <summary>
		/// Awake runs once per component, so SetData does not restore the definition damage set
		/// here. If battleItemType has no definition, damage stays 0 until a setter is called.
		/// </summary>
		void Awake()
		{
			var itemDef = DefManager.GetItemDef((int)battleItemType);
			if (itemDef != null)
			{
				_explosionDamage = itemDef.value1;
			}

			_shadow = ActorShadows.GetShadow(shadowType, Vector3.zero);
			_transform = transform;
			_trailTransform = GameObjects.Create("Trail", transform);
		}

		/// <summary>
		/// Emits at most one particle per frame, chosen at random from trail.particleTypes. It is
		/// placed at a random point on a segment 2 × emitWidth long, running through the trail
		/// anchor along the anchor's right axis. The anchor is a child of the spinning bomb, so
		/// that segment rotates with it.
		/// </summary>
		void UpdateTrail(float dt)
		{
			if (!trail.useTrail)
				return;

			// While the start delay is running, the emit timer is left untouched.
			if(_curTrailEmitDelayTime > 0f)
			{
				_curTrailEmitDelayTime -= dt;
				return;
			}

			_curTrailEmitTime -= dt;

			if ( trail.particleTypes.Count > 0 && _curTrailEmitTime <= 0f )
			{
				var scale = _trailTransform.right;
				var widthOffset = scale * trail.emitWidth;
				var start = _trailTransform.position - widthOffset;
				var end = _trailTransform.position + widthOffset;
				var normalizedPosition = UnityEngine.Random.Range( 0f, 1f );

				// Lerping as Vector2 drops the z component of both endpoints.
				var position = Vector2.Lerp( start, end, normalizedPosition );

				var genEffectType = trail.particleTypes[UnityEngine.Random.Range( 0, trail.particleTypes.Count )];

				Game.CreateGenEffect( position, genEffectType );

				// The timer is reset to emitRate rather than carried over, so any overshoot of
				// that frame is discarded.
				_curTrailEmitTime = trail.emitRate;
			}
		}


		void Update()
		{
			var dt = Time.deltaTime;

			// x stays fixed at the spawn x, while y is rebased on the player's current head height
			// every frame, so the arc moves vertically with the player. Both endpoints leave z at
			// 0.
			var playerPosition = (Vector3)_player.HeadPos;
			Vector3 startPos = Vector3.zero;
			Vector3 endPos = Vector3.zero;

			startPos.x = _startPosition.x + _startOffset.x;
			endPos.x = _startPosition.x + _bombEndPos.x;

			startPos.y = playerPosition.y + _startOffset.y;
			endPos.y = playerPosition.y + _bombEndPos.y;

			// Example: 0.25 s into a 0.5 s throw, the normalized time is 0.5, and bombCurve(0.5)
			// sets how far along start→end the bomb sits.
			float normalizedThrowTime = Mathf.Clamp01(_throwTime / THROW_TIME);
			float heightThrowTime = Mathf.Clamp01(bombCurve.Evaluate(normalizedThrowTime));

			Vector3 pos = _transform.position;
			pos = Vector3.Lerp(startPos, endPos, heightThrowTime);
			_transform.position = pos;

			_currentRotation += dt * _randomRotationSpeed;
			_transform.rotation = Quaternion.Euler(0, 0, _currentRotation);

			// The shadow uses its own curve over the same endpoints. Vector3.Lerp clamps t to
			// [0,1], so curve values outside that range pin the shadow to an endpoint.
			heightThrowTime = shadowCurve.Evaluate(normalizedThrowTime);
			pos = _shadow.transform.position;
			pos = Vector3.Lerp(startPos, endPos, heightThrowTime);
			_shadow.transform.position = pos;

			if ( trail.useTrail )
				UpdateTrail( dt );

			// Time advances after positioning, so the detonation uses the position set earlier in
			// this frame.
			_throwTime += dt;

			if (_throwTime >= THROW_TIME)
			{
				_throwTime = 0;
				_currentRotation = 0;
				BombThrowDone();
			}
		}

		/// <summary>
		/// Replaces the serialized damage template with dmg and uses its amount as base damage.
		/// </summary>
		public void SetDamageDataAndRadiusIncrease(DamageData dmg, float radiusIncrease = 0f)
		{
			damageData = dmg;
			_explosionDamage = damageData.amount;
			_radiusIncrease = radiusIncrease;
		}

		/// <summary>
		/// Overrides only the base damage and the radius bonus; the serialized damageData template
		/// supplies everything else.
		/// </summary>
		public void SetDamageAndRadiusIncrease(float damage, float radiusIncrease = 0f)
		{
			_explosionDamage = damage;
			_radiusIncrease = radiusIncrease;
		}

		/// <summary>
		/// Must run before the first Update, which dereferences _player. It also picks a rotation
		/// speed between minRotationSpeed and maxRotationSpeed, resets the trail timers when the
		/// trail is used, shows the shadow again and restarts the throw timer.
		/// </summary>
		public void SetData(Player player, Vector3 startPosition, Vector3 endPositionOffset, Vector3 startOffset, Action<Vector3> explosionCallback = null,
			Action<Monster> damagedMonsterCallback = null)
		{
			_player = player;
			_explosionCallback = explosionCallback;
			_damagedMonsterCallback = damagedMonsterCallback;

			_transform.position = startPosition;
			_shadow.transform.position = startPosition;
			_startOffset = startOffset;
			_bombEndPos = endPositionOffset;
			_startPosition = startPosition;
			_randomRotationSpeed = UnityEngine.Random.Range(minRotationSpeed, maxRotationSpeed);

			if ( trail.useTrail )
			{
				_trailTransform.localPosition = trail.emitPosition;
				_curTrailEmitTime = trail.emitRate;
				_curTrailEmitDelayTime = trail.emitDelay;
			}

			_shadow.SetActive(true);
			_throwTime = 0;
		}

		/// <summary>
		/// Damage is base × (1 + (BombDamageIncrease + ThrowItemDamageIncrease) / 100); for
		/// example, 100 base with bonuses of 20 and 10 gives 130.
		/// </summary>
		private void BombThrowDone()
		{
			// Calculate damage increase percentage
			float attribModifier = 0;

			// Bomb damage increase
			float bombDamageModifier = _player.GetAttributeValue(Attrib.BombDamageIncrease);
			// Radii are then (radius + _radiusIncrease) × (1 + BombRangeIncrease / 100).
			attribModifier += bombDamageModifier;
			// Throw damage increase
			float throwDamageBonus = _player.GetAttributeValue(Attrib.ThrowItemDamageIncrease);
			attribModifier += throwDamageBonus;

			var newDamage = damageData.Clone();
			newDamage.amount = _explosionDamage * (1f + (attribModifier / 100f));
			newDamage.source = _player;
			var radius = 1 + _player.GetAttributeValue(Attrib.BombRangeIncrease) / 100f;
			// The flat increase is added before multiplying, so the range bonus scales it too: a
			// minimum of 1.0 plus 0.5 with a range bonus of 50 becomes 1.5 × 1.5 = 2.25.
			newDamage.minimumRadius += _radiusIncrease;
			newDamage.maximumRadius += _radiusIncrease;
			newDamage.minimumRadius *= radius;
			newDamage.maximumRadius *= radius;

			Game.DamageMonstersInRadius(_transform.position, newDamage, 1, _damagedMonsterCallback);

			int enablePlayerImmuneChance = 0;

			if (explosionEffect == EffectType.BombExplosion)
				enablePlayerImmuneChance = 1;
			else if (explosionEffect == EffectType.MagicBombExplosion)
				enablePlayerImmuneChance = 0;

			if (explosionEffect != EffectType.None)
			{
				EffectManager.PlayEffect(explosionEffect, _transform.position);
			}

			// The pool key is the item type's name, which is the key SpawnBomb uses when spawning.
			ObjectPooling.Despawn(gameObject, battleItemType.ToString());
			_shadow.SetActive(false);

			// Shake strength follows damage: 130 damage gives 0.13, which clamps up to 0.2; 400
			// gives 0.4; 500 and above give 0.5. The first shake argument is half of that value.
			float shake = Mathf.Clamp(newDamage.amount / 1000, 0.2f, 0.5f);
			CameraController.CameraShake(shake / 2f, shake);

			// The callback receives the detonation point and is then cleared, so it fires at most
			// once per SetData.
			if (_explosionCallback != null)
			{
				_explosionCallback(_transform.position);
				_explosionCallback = null;
			}
		}
	}
}
