using System;
using System.Collections.Generic;
using PRIDALIN;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// Plays UITinyAnimClips on the UISprite of its GameObject: the UI flavour of TinyAnimator.
	/// Clips are added under a key and played by name, or one clip is played directly.
	/// </summary>
	public class UITinyAnimator : MonoBehaviour
	{
		public UITinyAnimClip clip;
		public bool playOnAwake;
		public float speed = 1f;

		[NonSerialized] public UISprite uiSprite;
		[NonSerialized] public Action onFinished; // once per loop of a looping clip, at the end of a clip that doesn't loop

		Dictionary<string, UITinyAnimClip> _clips = new Dictionary<string, UITinyAnimClip>();
		bool _isPlaying;
		int _frameIndex = -1;
		float _time;
		Action _oneShotFinished;
		UITinyAnimClip _clipBeforeOneShot;

		public bool IsPlaying { get { return _isPlaying; } }

		void Awake()
		{
			uiSprite = GetComponent<UISprite>();
		}

		void OnEnable()
		{
			if (playOnAwake)
			{
				_isPlaying = false;
				Play();
			}
		}

		void Update()
		{
			Tick(Time.unscaledDeltaTime);
		}

		public void ClearClips()
		{
			_clips.Clear();
			clip = null;
		}

		public void AddClip(string key, UITinyAnimClip clipToAdd)
		{
			_clips[key] = clipToAdd;
		}

		public void AddClipsIfNotNull(string[] keys, UITinyAnimClip[] clipsToAdd)
		{
			for (int i = 0; i < keys.Length && i < clipsToAdd.Length; i++)
			{
				if (clipsToAdd[i] != null)
				{
					AddClip(keys[i], clipsToAdd[i]);
				}
			}
		}

		public bool PlayAnimationName(string key, bool forcePlay = false)
		{
			UITinyAnimClip found;
			return PlayAnimationName(key, out found, forcePlay);
		}

		public bool PlayAnimationName(string key, out UITinyAnimClip newClip, bool forcePlay = false)
		{
			if (!_clips.TryGetValue(key, out newClip) || newClip == null)
			{
				return false;
			}
			if (clip != newClip || forcePlay || !_isPlaying)
			{
				Stop();
				clip = newClip;
				Play();
			}
			return true;
		}

		// plays a clip once, then goes back to the clip that was playing
		public void PlayOneShotAnim(UITinyAnimClip oneShot, float playSpeed, Action onDone)
		{
			_clipBeforeOneShot = _oneShotFinished == null ? clip : _clipBeforeOneShot;
			Stop();
			_oneShotFinished = onDone ?? delegate { };
			clip = oneShot;
			speed = playSpeed;
			Play();
		}

		public void Play()
		{
			if (!_isPlaying && clip != null && clip.frames.Count > 0)
			{
				_isPlaying = true;
				_time = 0f;
				SetFrame(0);
			}
		}

		public void Stop()
		{
			_isPlaying = false;
			_frameIndex = -1;
		}

		public void SetFrame(int frameIndex)
		{
			if (clip == null || clip.frames.Count == 0)
			{
				return;
			}
			_frameIndex = Mathf.Clamp(frameIndex, 0, clip.frames.Count - 1);
			UITinyAnimFrame frame = clip.frames[_frameIndex];
			if (uiSprite == null)
			{
				uiSprite = GetComponent<UISprite>();
			}
			uiSprite.spriteName = frame.spriteName;
			Vector3 scale = transform.localScale;
			scale.x = Mathf.Abs(scale.x) * (frame.flipX ? -1f : 1f);
			scale.y = Mathf.Abs(scale.y) * (frame.flipY ? -1f : 1f);
			transform.localScale = scale;
			if (frame.offset != Vector2.zero)
			{
				transform.localPosition = frame.offset;
			}
			if (!string.IsNullOrEmpty(frame.enterData.sendMsgString))
			{
				SendMessage(frame.enterData.sendMsgString, SendMessageOptions.DontRequireReceiver);
			}
			Audio.PlaySound(frame.soundEffect);
		}

		public void Tick(float dt)
		{
			if (!_isPlaying || clip == null || clip.frames.Count == 0)
			{
				return;
			}
			_time += dt * speed;
			UITinyAnimFrame frame = clip.frames[Mathf.Clamp(_frameIndex, 0, clip.frames.Count - 1)];
			if (_time <= frame.time)
			{
				return;
			}
			_time = 0f;
			if (!string.IsNullOrEmpty(frame.exitData.sendMsgString))
			{
				SendMessage(frame.exitData.sendMsgString, SendMessageOptions.DontRequireReceiver);
			}
			if (_frameIndex + 1 < clip.frames.Count)
			{
				SetFrame(_frameIndex + 1);
				return;
			}
			if (_oneShotFinished != null)
			{
				Action done = _oneShotFinished;
				_oneShotFinished = null;
				Stop();
				clip = _clipBeforeOneShot;
				speed = 1f;
				Play();
				done();
				return;
			}
			if (clip.loop)
			{
				SetFrame(0);
			}
			else
			{
				_isPlaying = false;
			}
			if (onFinished != null)
			{
				onFinished();
			}
		}
	}
}
