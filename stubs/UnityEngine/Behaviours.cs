// Part of the stand-in for the Unity engine: the engine's other components held as plain state (Animator, AudioSource, SortingGroup).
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
	}

	public class AudioSource : Behaviour
	{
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
