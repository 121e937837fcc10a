// Part of the stand-in for the Unity engine: the engine's other components held as plain state (Animator, AudioSource and AudioClip, SortingGroup).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		private readonly Dictionary<int, string> _stateByLayer = new Dictionary<int, string>();
		private readonly Dictionary<int, float> _timeByLayer = new Dictionary<int, float>();

		public void Play(string stateName, int layer, float normalizedTime)
		{
			_stateByLayer[layer] = stateName;
			_timeByLayer[layer] = normalizedTime;
		}

		public void Rebind()
		{
			_stateByLayer.Clear();
			_timeByLayer.Clear();
		}

		// holds no clips: the state playing on a layer lasts no time
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo();
		}
	}

	public struct AnimatorStateInfo
	{
		internal float m_Length;

		public float length { get { return m_Length; } }
	}

	public sealed class AudioClip : Object
	{
		internal float m_Length;

		public float length { get { return m_Length; } }
	}

	// Plays nothing: it keeps what it was told to play and whether it is playing.
	public class AudioSource : Behaviour
	{
		private bool _playing;
		private bool _paused;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }

		public void Play()
		{
			_playing = clip != null;
			_paused = false;
		}

		public void Stop()
		{
			_playing = false;
			_paused = false;
		}

		public void Pause()
		{
			_paused = _playing;
		}

		public void UnPause()
		{
			_paused = false;
		}
	}
}

namespace UnityEngine.Rendering
{
	public class SortingGroup : Behaviour
	{
		[SerializeField]
		internal int m_SortingOrder;

		public int sortingOrder
		{
			get { return m_SortingOrder; }
			set { m_SortingOrder = value; }
		}
	}
}
