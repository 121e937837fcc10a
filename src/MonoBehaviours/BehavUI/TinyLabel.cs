using System;
using System.Collections;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// Styles the UILabel of its GameObject with the colours of the UI style (UILabelColorType, UILabelStrokeType)
	/// and fills it from a localization token.
	/// </summary>
	public class TinyLabel : MonoBehaviour
	{
		public string token;
		public UILabelStyle newStyle = new UILabelStyle { color = UILabelColorType.None, stroke = UILabelStrokeType.Empty };
		public bool overRidingAlpha; // keep the label's own alpha when the style's colour is applied

		[NonSerialized] public UILabel label;

		UILabelStyle _appliedStyle;
		bool _applied;
		bool _swapping;

		public UILabelColorType Color
		{
			get { return newStyle.color; }
			set { newStyle.color = value; ApplyStyle(); }
		}

		public UILabelStrokeType Stroke
		{
			get { return newStyle.stroke; }
			set { newStyle.stroke = value; ApplyStyle(); }
		}

		public UILabelStyle NewStyle
		{
			get { return newStyle; }
			set { newStyle = value; ApplyStyle(); }
		}

		public string Token
		{
			get { return token; }
			set { token = value; LocalizationChanged(); }
		}

		void Awake()
		{
			Cache();
			LocalizationChanged();
		}

		void Cache()
		{
			if (label == null)
			{
				label = GetComponent<UILabel>();
			}
		}

		void Update()
		{
			if (!_swapping && (!_applied || _appliedStyle.color != newStyle.color || _appliedStyle.stroke != newStyle.stroke))
			{
				ApplyStyle();
			}
		}

		public void SetColorAndStroke(UILabelColorType color, UILabelStrokeType stroke)
		{
			newStyle.color = color;
			newStyle.stroke = stroke;
			ApplyStyle();
		}

		static bool HasStyle()
		{
			return Game.def != null && UI.Style != null;
		}

		UnityEngine.Color StyleColor(UILabelColorType type)
		{
			UnityEngine.Color c = type == UILabelColorType.None ? label.color : UI.Style.GetLabelColor(type).color;
			if (overRidingAlpha)
			{
				c.a = label.alpha;
			}
			return c;
		}

		void ApplyStyle()
		{
			Cache();
			if (label == null || !HasStyle())
			{
				return;
			}
			// a label whose style was never set keeps the colours of its prefab
			if (newStyle.color != UILabelColorType.None)
			{
				label.color = StyleColor(newStyle.color);
			}
			if (newStyle.color != UILabelColorType.None || newStyle.stroke != UILabelStrokeType.Empty)
			{
				label.effectColor = UI.Style.GetLabelStrokeColor(newStyle.stroke).color;
			}
			_appliedStyle = newStyle;
			_applied = true;
		}

		public void LocalizationChanged()
		{
			Cache();
			if (label != null && !string.IsNullOrEmpty(token))
			{
				label.text = LocalizationManager.GetText(token);
			}
		}

		public void Fade(float from, float to, float time)
		{
			Cache();
			Run(Coroutines.Fade(label, from, to, time));
		}

		// flashes the text white and pops its scale
		public void FlashNPopText(float flashTime, float popTime)
		{
			Cache();
			Run(FlashCR(flashTime));
			Coroutines.Pop(transform, popTime, popTime);
		}

		IEnumerator FlashCR(float flashTime)
		{
			_swapping = true;
			UnityEngine.Color original = HasStyle() ? StyleColor(newStyle.color) : label.color;
			float t = 0f;
			while (t < flashTime)
			{
				t += Time.unscaledDeltaTime;
				float k = 1f - Mathf.Abs(Mathf.Clamp01(t / flashTime) * 2f - 1f);
				label.color = UnityEngine.Color.Lerp(original, UnityEngine.Color.white, k);
				yield return null;
			}
			label.color = original;
			_swapping = false;
			ApplyStyle();
		}

		// blends from the current colours to those of the style over time
		public void StyleSwap(float time, UILabelStyle style)
		{
			Cache();
			if (!HasStyle() || !gameObject.activeInHierarchy)
			{
				NewStyle = style;
				return;
			}
			Run(StyleSwapCR(time, style));
		}

		IEnumerator StyleSwapCR(float time, UILabelStyle style)
		{
			_swapping = true;
			UnityEngine.Color fromColor = label.color;
			UnityEngine.Color fromStroke = label.effectColor;
			UnityEngine.Color toColor = StyleColor(style.color);
			UnityEngine.Color toStroke = UI.Style.GetLabelStrokeColor(style.stroke).color;
			float t = 0f;
			while (t < time)
			{
				t += Time.unscaledDeltaTime;
				float k = Mathf.Clamp01(t / time);
				label.color = UnityEngine.Color.Lerp(fromColor, toColor, k);
				label.effectColor = UnityEngine.Color.Lerp(fromStroke, toStroke, k);
				yield return null;
			}
			_swapping = false;
			NewStyle = style;
		}

		void Run(IEnumerator routine)
		{
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine(routine);
			}
			else
			{
				Game.StartCR(routine);
			}
		}
	}
}
