using System;
using System.Collections;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL
{
	public static class TT_SpriteRendererExtension
	{
		public static IEnumerator Fade(this SpriteRenderer renderer, float from, float to, float time, AnimationCurve curve = null, float delay = 0f, Action onFinished = null)
		{
			return Coroutines.Fade(renderer, from, to, time, curve, delay, onFinished);
		}

		// blends the colour from one to the other; with a curve, the curve gives the blend over the time
		public static IEnumerator Tint(this SpriteRenderer renderer, Color from, Color to, float time, AnimationCurve curve = null)
		{
			float t = 0f;
			while (t < time && renderer != null)
			{
				t += Time.deltaTime;
				float k = Mathf.Clamp01(t / time);
				renderer.color = Color.Lerp(from, to, curve != null ? curve.Evaluate(k) : k);
				yield return null;
			}
			if (renderer != null)
			{
				renderer.color = curve != null ? Color.Lerp(from, to, curve.Evaluate(1f)) : to;
			}
		}

		public static bool WithinCamBounds(this SpriteRenderer renderer)
		{
			return CameraController.worldBounds.Intersects(renderer.bounds);
		}
	}
}
