using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The screen over all others that shows short texts at a position (rising and fading, or slammed in and faded),
	/// and hosts the UI's one-shot effects. Its child "ScreenLabelOverlay_LBL" (UILabel + TinyLabel, inactive) is the
	/// template of the texts; its depth is UI.OverlayTextDepth.
	/// </summary>
	public class ScreenLabelOverlay : UIBase
	{
		public const float RISE_TIME = 0.9f;
		public const float RISE_HEIGHT = 24f;
		public const float SLAM_TIME = 0.15f;
		public const float SLAM_HOLD_TIME = 0.6f;
		public const float SLAM_FADE_TIME = 0.4f;
		public const float SLAM_SCALE = 2.5f;

		// debug readouts set by the game
		public static bool SecSpawned;
		public static string TilemapCacheSize;

		[NonSerialized] public UILabel ScreenLabelOverlay_LBL_UILabel;
		[NonSerialized] public Transform ScreenLabelOverlay_LBL_T;

		class ShownText
		{
			public UILabel label;
			public TinyLabel tinyLabel;
			public Vector3 startPos;
			public float time;
			public bool slam;
		}

		List<ShownText> _shown = new List<ShownText>();
		Stack<ShownText> _pool = new Stack<ShownText>();

		void Awake()
		{
			Dictionary<string, Component> d;
			InstaFinderUtils.DicAll(gameObject, out d);
			ScreenLabelOverlay_LBL_UILabel = InstaFinderUtils.SetField<UILabel>("ScreenLabelOverlay", "ScreenLabelOverlay_LBL_UILabel", d);
			ScreenLabelOverlay_LBL_T = InstaFinderUtils.SetField<Transform>("ScreenLabelOverlay", "ScreenLabelOverlay_LBL_T", d);
			ScreenLabelOverlay_LBL_T.gameObject.SetActive(false);
		}

		public override bool SceneCanBeClicked()
		{
			return true;
		}

		public void ShowText(string text, Vector3 pos, UILabelColorType color = UILabelColorType.White, Transform parent = null, int? depth = null)
		{
			Show(text, pos, color, parent, depth, false);
		}

		public void ShowTextSlamFade(string text, Vector3 pos, UILabelColorType color = UILabelColorType.White, Transform parent = null, int? depth = null)
		{
			Show(text, pos, color, parent, depth, true);
		}

		void Show(string text, Vector3 pos, UILabelColorType color, Transform parent, int? depth, bool slam)
		{
			ShownText shown = _pool.Count > 0 ? _pool.Pop() : NewText();
			Transform t = shown.label.transform;
			t.SetParent(parent != null ? parent : cachedTransform, false);
			t.position = pos;
			t.localScale = slam ? Vector3.one * SLAM_SCALE : Vector3.one;
			shown.label.gameObject.SetActive(true);
			shown.label.text = text;
			shown.label.depth = depth ?? ScreenLabelOverlay_LBL_UILabel.depth;
			shown.label.alpha = 1f;
			shown.tinyLabel.Color = color;
			shown.startPos = t.localPosition;
			shown.time = 0f;
			shown.slam = slam;
			_shown.Add(shown);
		}

		ShownText NewText()
		{
			GameObject go = Instantiate(ScreenLabelOverlay_LBL_T.gameObject, cachedTransform);
			return new ShownText { label = go.GetComponent<UILabel>(), tinyLabel = go.GetComponent<TinyLabel>() };
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);
			for (int i = _shown.Count - 1; i >= 0; i--)
			{
				ShownText shown = _shown[i];
				if (shown.label == null)
				{
					_shown.RemoveAt(i);
					continue;
				}
				shown.time += dt;
				Transform t = shown.label.transform;
				if (shown.slam)
				{
					float k = Mathf.Clamp01(shown.time / SLAM_TIME);
					t.localScale = Vector3.one * Mathf.Lerp(SLAM_SCALE, 1f, k);
					shown.label.alpha = 1f - Mathf.Clamp01((shown.time - SLAM_TIME - SLAM_HOLD_TIME) / SLAM_FADE_TIME);
				}
				else
				{
					float k = Mathf.Clamp01(shown.time / RISE_TIME);
					t.localPosition = shown.startPos + new Vector3(0f, RISE_HEIGHT * k, 0f);
					shown.label.alpha = 1f - k * k;
				}
				bool done = shown.slam ? shown.time >= SLAM_TIME + SLAM_HOLD_TIME + SLAM_FADE_TIME : shown.time >= RISE_TIME;
				if (done)
				{
					_shown.RemoveAt(i);
					shown.label.gameObject.SetActive(false);
					t.SetParent(cachedTransform, false);
					_pool.Push(shown);
				}
			}
		}
	}
}
