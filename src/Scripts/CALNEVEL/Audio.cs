using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	public static class Audio
	{
		const string SOUND_FOLDER = "Audio/Sounds/";
		const string MUSIC_FOLDER = "Audio/Music/";

		class MusicChannel
		{
			public AudioSource source;
			public MusicType type = MusicType.NONE;
			public float volume = 1f;
			public float fade = 1f;
			public float fadeTarget = 1f;
			public float fadeSpeed;
			public float time;
			public bool pauseWhenSilent;
			public bool paused;
		}

		public static AudioData data;
		public static Transform listeningSource_T;

		static GameObject _audioObject;
		static List<AudioSource> _freeSources = new List<AudioSource>();
		static MusicChannel _music;
		static MusicChannel _backMusic;
		static Dictionary<SoundFXType, AudioClip> _soundClips = new Dictionary<SoundFXType, AudioClip>();
		static Dictionary<MusicType, AudioClip> _musicClips = new Dictionary<MusicType, AudioClip>();

		static float SoundVolume { get { return Game.gameSettings.sFXEnabled ? data.soundVolume : 0f; } }
		static float MusicVolume { get { return Game.gameSettings.musicEnabled ? data.musicVolume : 0f; } }

		public static void Init(GameObject audioObject)
		{
			_audioObject = audioObject;
			data = Game.def.audioData;
			_music = new MusicChannel();
			_music.source = audioObject.AddComponent<AudioSource>();
			_backMusic = new MusicChannel();
			_backMusic.source = audioObject.AddComponent<AudioSource>();
			Game.StartCR(MusicCR());
		}

		#region Sounds

		public static float PlaySound(SoundFXType type, float pitchOffset = 0f, float pitchDelta = 0f, float delay = 0f, Func<float, bool> loopContinue = null,
			Transform source = null, AudioSource audioSource = null, Action onComplete = null, Func<float> volumeFunction = null, Func<float> pitchFunction = null)
		{
			AudioClip clip = _audioObject != null ? GetSoundClip(type) : null;
			if (clip == null)
			{
				if (onComplete != null)
				{
					onComplete();
				}
				return 0f;
			}

			AudioSource player = audioSource;
			if (player == null)
			{
				if (_freeSources.Count > 0)
				{
					player = _freeSources[_freeSources.Count - 1];
					_freeSources.RemoveAt(_freeSources.Count - 1);
				}
				else
				{
					player = _audioObject.AddComponent<AudioSource>();
				}
			}

			player.clip = clip;
			player.loop = loopContinue != null;
			player.pitch = 1f + pitchOffset;
			player.volume = 0f;
			Game.StartCR(SoundCR(player, audioSource == null, clip.length, pitchOffset, pitchDelta, delay, loopContinue, source, onComplete, volumeFunction, pitchFunction));

			return delay + clip.length;
		}

		public static float PlaySound(SoundFXType type, Func<float, bool> continueFunc, Func<float> volumeFunc = null, Func<float> pitchFunc = null)
		{
			return PlaySound(type, 0f, 0f, 0f, continueFunc, null, null, null, volumeFunc, pitchFunc);
		}

		public static float PlaySound(SoundFXType type, Func<float, bool> active)
		{
			return PlaySound(type, 0f, 0f, 0f, active);
		}

		public static void PlaySounds(List<DelayedSoundFX> sounds)
		{
			if (sounds == null)
			{
				return;
			}

			for (int i = 0; i < sounds.Count; i++)
			{
				PlaySound(sounds[i].sound, 0f, 0f, sounds[i].delay);
			}
		}

		public static void PlaySequence(SoundSequenceType type)
		{
			if (type == SoundSequenceType.None)
			{
				return;
			}

			for (int i = 0; i < data.soundSequences.Count; i++)
			{
				if (data.soundSequences[i].type == type)
				{
					PlaySounds(data.soundSequences[i].sounds);
					return;
				}
			}
		}

		static IEnumerator SoundCR(AudioSource player, bool pooled, float length, float pitchOffset, float pitchDelta, float delay, Func<float, bool> loopContinue,
			Transform source, Action onComplete, Func<float> volumeFunction, Func<float> pitchFunction)
		{
			while (delay > 0f)
			{
				yield return null;
				delay -= Time.unscaledDeltaTime;
			}

			float time = 0f;
			float attenuation = 1f;
			player.Play();
			while (loopContinue != null ? loopContinue(time) : time < length)
			{
				if (source != null && listeningSource_T != null)
				{
					float distance = Vector2.Distance(source.position, listeningSource_T.position);
					attenuation = Mathf.Clamp01(1f - distance / data.hearingDistance);
				}

				float pitch = pitchFunction != null ? pitchFunction() : 1f + pitchOffset + pitchDelta * time;
				float volume = volumeFunction != null ? volumeFunction() : 1f;
				player.pitch = pitch;
				player.volume = volume * attenuation * SoundVolume;

				yield return null;
				time += Time.unscaledDeltaTime * (loopContinue != null ? 1f : Mathf.Abs(pitch));
			}

			player.Stop();
			player.loop = false;
			player.clip = null;
			if (pooled)
			{
				_freeSources.Add(player);
			}

			if (onComplete != null)
			{
				onComplete();
			}
		}

		static AudioClip GetSoundClip(SoundFXType type)
		{
			if (type == SoundFXType.None)
			{
				return null;
			}

			AudioClip clip;
			if (!_soundClips.TryGetValue(type, out clip))
			{
				clip = Game.LoadRes<AudioClip>(SOUND_FOLDER + type.ToString());
				_soundClips.Add(type, clip);
			}
			return clip;
		}

		#endregion

		#region Music

		public static void PlayMusic(MusicType type, bool crossFade = false, float crossFadeDuration = -1f, bool stopCurrent = true, float volume = 1f, bool loops = true)
		{
			if (type == MusicType.NONE)
			{
				if (crossFade)
				{
					FadeOutMusic(crossFadeDuration);
				}
				else
				{
					StopMusic();
				}
				return;
			}

			if (_music.type == type && !_music.paused)
			{
				_music.volume = volume;
				_music.source.loop = loops;
				FadeTo(_music, 1f, crossFade ? crossFadeDuration : 0f, false);
				return;
			}

			AudioClip clip = GetMusicClip(type);
			if (clip == null)
			{
				return;
			}

			MusicChannel previous = _music;
			_music = _backMusic;
			_backMusic = previous;

			if (crossFade)
			{
				FadeTo(_backMusic, 0f, crossFadeDuration, !stopCurrent);
			}
			else
			{
				FadeTo(_backMusic, 0f, 0f, !stopCurrent);
			}

			_music.source.Stop();
			_music.source.clip = clip;
			_music.source.loop = loops;
			_music.type = type;
			_music.paused = false;
			_music.time = 0f;
			_music.volume = volume;
			_music.fade = crossFade ? 0f : 1f;
			FadeTo(_music, 1f, crossFade ? crossFadeDuration : 0f, false);
			_music.source.volume = _music.volume * _music.fade * MusicVolume;
			_music.source.Play();
		}

		public static void CrossFadeBack(float crossFadeDuration = -1f)
		{
			if (_backMusic.type == MusicType.NONE)
			{
				return;
			}

			MusicChannel previous = _music;
			_music = _backMusic;
			_backMusic = previous;

			if (_music.paused)
			{
				_music.source.UnPause();
				_music.paused = false;
			}
			FadeTo(_music, 1f, crossFadeDuration, false);
			FadeTo(_backMusic, 0f, crossFadeDuration, false);
		}

		public static void FadeOutMusic(float fadeDuration = -1f)
		{
			FadeTo(_music, 0f, fadeDuration, false);
		}

		public static void StopMusic()
		{
			FadeTo(_music, 0f, 0f, false);
		}

		static void FadeTo(MusicChannel channel, float target, float duration, bool pauseWhenSilent)
		{
			if (duration < 0f)
			{
				duration = data.defaultCrossFadeDuration;
			}

			channel.fadeTarget = target;
			channel.pauseWhenSilent = pauseWhenSilent;
			if (duration <= 0f)
			{
				channel.fade = target;
				channel.fadeSpeed = 0f;
				if (target <= 0f)
				{
					Silence(channel);
				}
			}
			else
			{
				channel.fadeSpeed = 1f / duration;
			}
		}

		static void Silence(MusicChannel channel)
		{
			if (channel.pauseWhenSilent)
			{
				channel.source.Pause();
				channel.paused = true;
			}
			else
			{
				channel.source.Stop();
				channel.type = MusicType.NONE;
			}
		}

		static IEnumerator MusicCR()
		{
			while (true)
			{
				float dt = Time.unscaledDeltaTime;
				TickMusic(_music, dt);
				TickMusic(_backMusic, dt);
				yield return null;
			}
		}

		static void TickMusic(MusicChannel channel, float dt)
		{
			if (channel.type == MusicType.NONE || channel.paused)
			{
				return;
			}

			channel.time += dt;
			if (!channel.source.loop && channel.time >= channel.source.clip.length)
			{
				channel.pauseWhenSilent = false;
				Silence(channel);
				return;
			}

			if (channel.fadeSpeed > 0f)
			{
				channel.fade = Mathf.MoveTowards(channel.fade, channel.fadeTarget, channel.fadeSpeed * dt);
				if (channel.fade == channel.fadeTarget)
				{
					channel.fadeSpeed = 0f;
					if (channel.fadeTarget <= 0f)
					{
						Silence(channel);
					}
				}
			}
			channel.source.volume = channel.volume * channel.fade * MusicVolume;
		}

		static AudioClip GetMusicClip(MusicType type)
		{
			AudioClip clip;
			if (!_musicClips.TryGetValue(type, out clip))
			{
				clip = Game.LoadRes<AudioClip>(MUSIC_FOLDER + type.ToString());
				_musicClips.Add(type, clip);
			}
			return clip;
		}

		#endregion
	}
}
