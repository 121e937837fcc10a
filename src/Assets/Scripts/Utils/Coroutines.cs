using System;
using System.Collections;
using UnityEngine;

namespace CALNEVEL.Utils
{
	// Tweens run as coroutines: yield them, or start them with Game.StartCR / StartCoroutine.
	// Pop, FlashRenderer and FlashNPopText start themselves.
	public static class Coroutines
	{
		static float Evaluate(AnimationCurve curve, float t)
		{
			return (curve != null && curve.length > 0) ? curve.Evaluate(t) : t;
		}

		static IEnumerator Delay(float delay)
		{
			while (delay > 0f)
			{
				yield return null;
				delay -= Time.deltaTime;
			}
		}

		// calls onStep with the curved progress every frame, from 0 to 1 over time
		static IEnumerator Tween(float time, AnimationCurve curve, float delay, Action<float> onStep, Action callback)
		{
			yield return Delay(delay);

			float t = 0f;
			while (t < time)
			{
				onStep(Evaluate(curve, t / time));
				yield return null;
				t += Time.deltaTime;
			}
			onStep(Evaluate(curve, 1f));

			if (callback != null)
			{
				callback();
			}
		}

		#region Fade

		public static IEnumerator Fade(UIWidget widget, float from, float to, float time, AnimationCurve curve = null, float delay = 0f, Action callback = null)
		{
			return Tween(time, curve, delay, k => widget.alpha = Mathf.LerpUnclamped(from, to, k), callback);
		}

		public static IEnumerator Fade(UIPanel panel, float from, float to, float time, AnimationCurve curve = null, float delay = 0f, Action callback = null)
		{
			return Tween(time, curve, delay, k => panel.alpha = Mathf.LerpUnclamped(from, to, k), callback);
		}

		public static IEnumerator Fade(SpriteRenderer renderer, float from, float to, float time, AnimationCurve curve = null, float delay = 0f, Action callback = null)
		{
			return Tween(time, curve, delay, k =>
			{
				Color color = renderer.color;
				color.a = Mathf.LerpUnclamped(from, to, k);
				renderer.color = color;
			}, callback);
		}

		#endregion

		#region Move

		public static IEnumerator Move(Transform target, Vector3 from, Vector3 to, float time, AnimationCurve curve = null, bool speedRelativeToDistance = false,
			float delay = 0f, Action onStarted = null, Func<bool> interrupt = null, bool worldSpace = false, Action callback = null, Action onUpdate = null)
		{
			return Move(position =>
			{
				if (worldSpace)
				{
					target.position = position;
				}
				else
				{
					target.localPosition = position;
				}
			}, from, to, time, curve, speedRelativeToDistance, delay, onStarted, interrupt, callback, onUpdate);
		}

		// moves whatever setPosition places; with speedRelativeToDistance, time is per unit of distance
		public static IEnumerator Move(Action<Vector3> setPosition, Vector3 from, Vector3 to, float time, AnimationCurve curve = null, bool speedRelativeToDistance = false,
			float delay = 0f, Action onStarted = null, Func<bool> interrupt = null, Action callback = null, Action onUpdate = null)
		{
			yield return Delay(delay);

			if (onStarted != null)
			{
				onStarted();
			}

			float duration = speedRelativeToDistance ? time * Vector3.Distance(from, to) : time;
			float t = 0f;
			while (t < duration)
			{
				if (interrupt != null && interrupt())
				{
					yield break;
				}

				setPosition(Vector3.LerpUnclamped(from, to, Evaluate(curve, t / duration)));
				if (onUpdate != null)
				{
					onUpdate();
				}
				yield return null;
				t += Time.deltaTime;
			}
			setPosition(Vector3.LerpUnclamped(from, to, Evaluate(curve, 1f)));

			if (callback != null)
			{
				callback();
			}
		}

		public static IEnumerator MoveAlongBezier(Transform target, Bezier2 bezier, float time, AnimationCurve curve = null)
		{
			return Tween(time, curve, 0f, k => target.localPosition = bezier.Evaluate(k), null);
		}

		#endregion

		#region Scale and size

		// scales up by amount and back to the starting scale
		public static Coroutine Pop(Transform target, float time = 0.1f, float amount = 0.1f)
		{
			Vector3 startScale = target.localScale;
			return Game.StartCR(Tween(time, null, 0f, k => target.localScale = startScale * (1f + amount * (1f - Mathf.Abs(k * 2f - 1f))), null));
		}

		// grows the widget to toSize and back to fromSize
		public static Coroutine Pop(UIWidget widget, Vector2 fromSize, Vector2 toSize, float time = 0.2f)
		{
			return Game.StartCR(Tween(time, null, 0f, k =>
			{
				Vector2 size = Vector2.Lerp(fromSize, toSize, 1f - Mathf.Abs(k * 2f - 1f));
				widget.width = Mathf.RoundToInt(size.x);
				widget.height = Mathf.RoundToInt(size.y);
			}, null));
		}

		// scales out to scale and back; a curve gives the amount of bulge over time (0 to 1 and back)
		public static IEnumerator Bulge(Transform target, Vector3 scale, float time, AnimationCurve curve = null, Action callback = null, float delay = 0f)
		{
			Vector3 startScale = target.localScale;
			return Tween(time, null, delay, k =>
			{
				float amount = (curve != null && curve.length > 0) ? curve.Evaluate(k) : 1f - Mathf.Abs(k * 2f - 1f);
				target.localScale = Vector3.LerpUnclamped(startScale, scale, amount);
			}, callback);
		}

		public static IEnumerator SizeChange(UIWidget widget, Vector2 from, Vector2 to, float time, AnimationCurve curve = null)
		{
			return Tween(time, curve, 0f, k =>
			{
				Vector2 size = Vector2.LerpUnclamped(from, to, k);
				widget.width = Mathf.RoundToInt(size.x);
				widget.height = Mathf.RoundToInt(size.y);
			}, null);
		}

		#endregion

		#region Colour

		public static IEnumerator Tint(UIWidget widget, Color from, Color to, float time, AnimationCurve curve = null)
		{
			return Tween(time, curve, 0f, k => widget.color = Color.LerpUnclamped(from, to, k), null);
		}

		public static IEnumerator Tint(SpriteRenderer renderer, Color from, Color to, float time, AnimationCurve curve = null)
		{
			return Tween(time, curve, 0f, k => renderer.color = Color.LerpUnclamped(from, to, k), null);
		}

		public static Coroutine FlashRenderer(PaletteRenderer renderer, Color from, Color to, float time, AnimationCurve curve = null)
		{
			return Game.StartCR(Tween(time, curve, 0f, k =>
			{
				Color color = Color.LerpUnclamped(from, to, k);
				renderer.ApplyColorOffset(new Vector4(color.r, color.g, color.b, color.a));
			}, null));
		}

		public static void FlashNPopText(TinyLabel label, float flashTime, float popTime)
		{
			label.FlashNPopText(flashTime, popTime);
		}

		// blinks the sprite on and off every flickerTime, its visible alpha going from "from" to "to" over totalTime
		public static IEnumerator RetroAlphaFlicker(SpriteRenderer renderer, float from, float to, float flickerTime, float totalTime, AnimationCurve curve = null,
			Action callback = null, float delay = 0f)
		{
			yield return Delay(delay);

			Color color = renderer.color;
			float t = 0f;
			while (t < totalTime)
			{
				bool visible = ((int)(t / flickerTime)) % 2 == 0;
				color.a = visible ? Mathf.LerpUnclamped(from, to, Evaluate(curve, t / totalTime)) : 0f;
				renderer.color = color;
				yield return null;
				t += Time.deltaTime;
			}
			color.a = to;
			renderer.color = color;

			if (callback != null)
			{
				callback();
			}
		}

		#endregion

		#region Shake

		public static IEnumerator Shake(Transform target, float magnitude, float frequency, float time, AnimationCurve magnitudeCurve = null, AnimationCurve frequencyCurve = null, float delay = 0f)
		{
			return Shake(new Transform[] { target }, magnitude, frequency, time, magnitudeCurve, frequencyCurve, delay);
		}

		// offsets the targets by a random amount up to magnitude, frequency times a second; the curves scale both over time
		public static IEnumerator Shake(Transform[] targets, float magnitude, float frequency, float time, AnimationCurve magnitudeCurve = null, AnimationCurve frequencyCurve = null, float delay = 0f)
		{
			yield return Delay(delay);

			Vector3[] startPositions = new Vector3[targets.Length];
			for (int i = 0; i < targets.Length; i++)
			{
				startPositions[i] = targets[i].localPosition;
			}

			float t = 0f;
			float nextShake = 0f;
			while (t < time)
			{
				float k = t / time;
				if (t >= nextShake)
				{
					float curMagnitude = magnitude * ((magnitudeCurve != null && magnitudeCurve.length > 0) ? magnitudeCurve.Evaluate(k) : 1f);
					float curFrequency = frequency * ((frequencyCurve != null && frequencyCurve.length > 0) ? frequencyCurve.Evaluate(k) : 1f);
					Vector2 offset = UnityEngine.Random.insideUnitCircle * curMagnitude;
					for (int i = 0; i < targets.Length; i++)
					{
						targets[i].localPosition = startPositions[i] + (Vector3)offset;
					}
					nextShake = t + (curFrequency > 0f ? 1f / curFrequency : time);
				}
				yield return null;
				t += Time.deltaTime;
			}

			for (int i = 0; i < targets.Length; i++)
			{
				targets[i].localPosition = startPositions[i];
			}
		}

		#endregion
	}
}
