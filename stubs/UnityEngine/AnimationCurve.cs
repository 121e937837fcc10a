// Part of the stand-in for the Unity engine: AnimationCurve, evaluated over its keyframes with their tangents.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		[SerializeField]
		public float time;
		[SerializeField]
		internal float value;
		[SerializeField]
		internal float inSlope;
		[SerializeField]
		internal float outSlope;
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField]
		internal Keyframe[] m_Curve = new Keyframe[0];

		public AnimationCurve()
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			m_Curve = (Keyframe[])keys.Clone();
		}

		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Curve.Clone(); }
		}

		public int length { get { return m_Curve.Length; } }

		// Cubic Hermite between the surrounding keys; clamped to the first and last values outside them.
		public float Evaluate(float time)
		{
			Keyframe[] keys = m_Curve;
			if (keys.Length == 0)
			{
				return 0f;
			}
			if (time <= keys[0].time)
			{
				return keys[0].value;
			}
			Keyframe last = keys[keys.Length - 1];
			if (time >= last.time)
			{
				return last.value;
			}
			int i = 0;
			while (i + 2 < keys.Length && time >= keys[i + 1].time)
			{
				i++;
			}
			Keyframe k0 = keys[i];
			Keyframe k1 = keys[i + 1];
			float dt = k1.time - k0.time;
			if (dt <= 0f || float.IsInfinity(k0.outSlope) || float.IsInfinity(k1.inSlope))
			{
				return k0.value;
			}
			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * k0.outSlope * dt + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * k1.inSlope * dt;
		}
	}
}
