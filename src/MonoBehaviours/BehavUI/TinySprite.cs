using System;
using System.Collections;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// Flashes a SpriteRenderer or an NGUI widget toward a colour and back (a highlight), over time along a curve.
	/// Apply() writes the current highlight colour again (for owners that reset the colour themselves).
	/// </summary>
	public class TinySprite
	{
		[Serializable]
		public class HighlightArgs
		{
			public Color color;
			public float amount;
			public float time;
			public AnimationCurve curve;
		}

		SpriteRenderer _renderer;
		UIWidget _widget;
		Color _baseColor;
		HighlightArgs _args;
		float _elapsed;
		bool _highlighting;
		Action _onFinished;
		Coroutine _routine;

		public void Init(SpriteRenderer renderer)
		{
			_renderer = renderer;
			_widget = null;
		}

		public void Init(UIWidget widget)
		{
			_widget = widget;
			_renderer = null;
		}

		Color CurrentColor
		{
			get { return _renderer != null ? _renderer.color : (_widget != null ? _widget.color : Color.white); }
			set
			{
				if (_renderer != null)
				{
					_renderer.color = value;
				}
				else if (_widget != null)
				{
					_widget.color = value;
				}
			}
		}

		public void Highlight(Color color, float amount, float time, AnimationCurve curve)
		{
			Highlight(new HighlightArgs { color = color, amount = amount, time = time, curve = curve });
		}

		public void Highlight(in HighlightArgs args, Action onFinished = null, float delay = 0f)
		{
			if (_renderer == null && _widget == null)
			{
				return;
			}
			if (_highlighting)
			{
				Game.StopCR(_routine);
				FinishHighlight(false);
			}
			_args = args;
			_onFinished = onFinished;
			_baseColor = CurrentColor;
			_elapsed = 0f;
			_highlighting = true;
			_routine = Game.StartCR(HighlightCR(delay));
		}

		IEnumerator HighlightCR(float delay)
		{
			if (delay > 0f)
			{
				yield return new WaitForSeconds(delay);
			}
			while (_elapsed < _args.time)
			{
				if (_renderer == null && _widget == null)
				{
					yield break;
				}
				_elapsed += Time.deltaTime;
				Apply();
				yield return null;
			}
			FinishHighlight(true);
		}

		void FinishHighlight(bool callBack)
		{
			_highlighting = false;
			Color restored = _baseColor;
			restored.a = CurrentColor.a;
			CurrentColor = restored;
			Action onFinished = _onFinished;
			_onFinished = null;
			if (callBack && onFinished != null)
			{
				onFinished();
			}
		}

		public void Apply()
		{
			if (!_highlighting)
			{
				return;
			}
			float t = _args.time > 0f ? Mathf.Clamp01(_elapsed / _args.time) : 1f;
			float k = _args.amount * (_args.curve != null ? _args.curve.Evaluate(t) : 1f - t);
			Color c = Color.Lerp(_baseColor, _args.color, k);
			c.a = CurrentColor.a;
			CurrentColor = c;
		}
	}
}
