using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// Plays the UI animations named by UIAnimationType on the UISprite of its GameObject. The clip of each type is
	/// Resources/UI/UIAnimClips/&lt;type&gt;; it is played by the UITinyAnimator of the same object (added if missing).
	/// </summary>
	public class TinyUIAnim : MonoBehaviour
	{
		public const string clipsPath = UI.prefabsPath + "UIAnimClips/";

		public UIAnimationType startAnimation = UIAnimationType.NONE;

		[NonSerialized] public UISprite sprite;
		[NonSerialized] public Action onAnimationFinished;

		static Dictionary<UIAnimationType, UITinyAnimClip> _clipCache = new Dictionary<UIAnimationType, UITinyAnimClip>();

		UITinyAnimator _animator;
		UIAnimationType _animationType = UIAnimationType.NONE;
		Queue<UIAnimationType> _queued = new Queue<UIAnimationType>();

		public UIAnimationType AnimationType
		{
			get { return _animationType; }
			set { PlayAnimation(value); }
		}

		void Awake()
		{
			Cache();
			if (startAnimation != UIAnimationType.NONE)
			{
				PlayAnimation(startAnimation);
			}
		}

		void Cache()
		{
			if (_animator == null)
			{
				sprite = GetComponent<UISprite>();
				_animator = gameObject.GetOrAddComponent<UITinyAnimator>();
				_animator.uiSprite = sprite;
				_animator.onFinished = ClipFinished;
			}
		}

		public static UITinyAnimClip GetClip(UIAnimationType type)
		{
			UITinyAnimClip clip;
			if (!_clipCache.TryGetValue(type, out clip))
			{
				clip = Game.LoadRes<UITinyAnimClip>(clipsPath + type.ToString());
				_clipCache[type] = clip;
			}
			return clip;
		}

		public void PlayAnimation(UIAnimationType type)
		{
			Cache();
			_queued.Clear();
			_animationType = type;
			_animator.Stop();
			_animator.clip = type == UIAnimationType.NONE ? null : GetClip(type);
			_animator.Play();
		}

		// plays the animation once the current one has finished (right away if nothing plays)
		public void QueueAnimation(UIAnimationType type)
		{
			Cache();
			if (_animator.IsPlaying && _animator.clip != null && !_animator.clip.loop)
			{
				_queued.Enqueue(type);
			}
			else
			{
				PlayAnimation(type);
			}
		}

		void ClipFinished()
		{
			if (_animator.clip != null && _animator.clip.loop)
			{
				return;
			}
			if (_queued.Count > 0)
			{
				UIAnimationType next = _queued.Dequeue();
				Queue<UIAnimationType> rest = new Queue<UIAnimationType>(_queued);
				PlayAnimation(next);
				_queued = rest;
			}
			if (onAnimationFinished != null)
			{
				onAnimationFinished();
			}
		}
	}
}
