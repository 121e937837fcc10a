using PRIDALIN;
using PRIDALIN.DQ2;
using UnityEngine;

namespace CALNEVEL
{
	public class EnviroParticle : MonoBehaviour
	{
		const string CLIP_KEY = "idle";

		public bool dead;

		EnviroParticleDef _def;
		Vector2 _windForce;
		float _windAccel;
		float _windMaxAccel;
		float _curWindAccel;
		float _lifeTime;
		float _age;
		SpriteRenderer _renderer;
		TinyAnimator _animator;

		public void Init(EnviroParticleDef def, EnviroParticleSpawnRequest request)
		{
			_def = def;
			_windForce = request.windForce;
			_windAccel = request.windAccel;
			_windMaxAccel = request.windMaxAccel;
			_curWindAccel = 0f;
			_lifeTime = UnityEngine.Random.Range(def.lifeTimeMin, def.lifeTimeMax);
			_age = 0f;
			dead = false;

			_renderer = GetComponent<SpriteRenderer>();
			_renderer.color = Color.white;
			_animator = GetComponent<TinyAnimator>();
			_animator.ClearClips();
			if (def.clip != null)
			{
				_animator.AddClip(CLIP_KEY, def.clip);
				_animator.PlayAnimationName(CLIP_KEY, true);
			}
		}

		public void Tick(float dt)
		{
			_age += dt;
			if (_age >= _lifeTime)
			{
				dead = true;
				return;
			}

			_curWindAccel = Mathf.Min(_curWindAccel + _windAccel * dt, _windMaxAccel);
			Vector2 move = (_def.velocity + _windForce * _curWindAccel) * dt;
			transform.position += (Vector3)move;

			float timeLeft = _lifeTime - _age;
			if (_def.fadeOutTime > 0f && timeLeft < _def.fadeOutTime)
			{
				Color color = _renderer.color;
				color.a = timeLeft / _def.fadeOutTime;
				_renderer.color = color;
			}
		}
	}
}
