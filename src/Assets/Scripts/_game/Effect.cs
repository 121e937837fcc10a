using System;
using PRIDALIN;
using PRIDALIN.DQ2;
using UnityEngine;

namespace CALNEVEL
{
	// one playing effect prefab of EffectManager: ends when its animation finishes, or after its lifetime if it has one
	public class Effect
	{
		const int FG_SORT_OFFSET = 1;
		const int BG_SORT_OFFSET = -1;
		const int SWORD_OVERLAY_SORT_OFFSET = 2;

		public EffectType effectType;
		public float lifetime;
		public bool isTimedEffect;
		public Action completeCallback;

		GameObject _instance;
		TinyAnimator _animator;
		SpriteRenderer _renderer;
		SpriteRenderer _parentRenderer;
		int _sortOffset;
		bool _done;

		public Effect(GameObject prefab, EffectType effectType, Vector3 position, Transform parentTransform, bool setWorldPosition, Action completeCallback,
			float lifetime, Actor parent, EffectOverlayType overlayType, int paletteVariation)
		{
			this.effectType = effectType;
			this.completeCallback = completeCallback;
			this.lifetime = lifetime;

			_instance = ObjectPooling.Spawn(prefab, effectType.ToString(), position, Quaternion.identity, parentTransform);
			if (parentTransform != null && !setWorldPosition)
			{
				_instance.transform.localPosition = position;
			}

			_renderer = _instance.transform.GetComponentInChildren<SpriteRenderer>();
			PaletteRenderer palette = _instance.transform.GetComponentInChildren<PaletteRenderer>();
			if (palette != null)
			{
				palette.SetPalette(palette.paletteSprite, paletteVariation);
			}

			switch (overlayType)
			{
				case EffectOverlayType.Fg:
					_sortOffset = FG_SORT_OFFSET;
					break;
				case EffectOverlayType.Bg:
					_sortOffset = BG_SORT_OFFSET;
					break;
				case EffectOverlayType.SwordOverlay:
					_sortOffset = SWORD_OVERLAY_SORT_OFFSET;
					break;
			}
			if (overlayType != EffectOverlayType.None && parent != null)
			{
				_parentRenderer = parent.GetComponentInChildren<SpriteRenderer>();
			}
			UpdateSortOrder();

			_animator = _instance.transform.GetComponentInChildren<TinyAnimator>();
			isTimedEffect = lifetime > 0f || _animator == null;
			if (_animator != null)
			{
				_animator.onFinished = isTimedEffect ? (Action)null : EffectAnimationDone;
				_animator.Stop();
				_animator.Play();
			}
		}

		public void Tick(float dt)
		{
			if (isTimedEffect)
			{
				lifetime -= dt;
			}
			UpdateSortOrder();
		}

		public void EffectAnimationDone()
		{
			if (_done)
			{
				return;
			}

			CleanUp();
			if (completeCallback != null)
			{
				completeCallback();
			}
			EffectManager.EffectFinished(this);
		}

		public void CleanUp()
		{
			if (_done)
			{
				return;
			}

			_done = true;
			if (_animator != null)
			{
				_animator.onFinished = null;
			}
			ObjectPooling.Despawn(_instance, effectType.ToString());
		}

		void UpdateSortOrder()
		{
			if (_renderer != null && _parentRenderer != null)
			{
				_renderer.sortingOrder = _parentRenderer.sortingOrder + _sortOffset;
			}
		}
	}
}
