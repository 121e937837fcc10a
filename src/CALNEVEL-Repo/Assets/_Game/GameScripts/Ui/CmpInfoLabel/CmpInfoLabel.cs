/*
 * Spawns a pooled on-screen info label from a shared prefab and shows a text message on it that
 * fades in, holds, then fades out. Spawn builds the object, binds its child components by name
 * once per instance, then Initialize sets draw depths, records the start position and hides the
 * object during play. ShowInfoLabel stops any show coroutine this component is still tracking
 * before starting a new one, so a second message restarts the animation instead of running
 * alongside it. The background sprite is resized to the label's printed text plus padding each
 * time a message is shown.
 */
using System.Collections;
using UnityEngine;
using CALNEVEL.Utils;
namespace CALNEVEL
{
	public class CmpInfoLabel : TinyCmp
	{
		private const string CMP_NAME = "CmpInfoLabel";
		/// <summary>
		/// Static, so every instance shares one reference; it is passed by ref so ObjFromPrefab can
		/// fill it in and reuse it.
		/// </summary>
		private static GameObject prefab;

		[System.NonSerialized]
		public bool instafound;
		[System.NonSerialized]
		public TinyLabel Label_TinyLabel;
		[System.NonSerialized]
		public Transform CmpInfoLabel_T;
		[System.NonSerialized]
		public Transform Body_T;
		[System.NonSerialized]
		public Transform Bg_T;
		[System.NonSerialized]
		public Transform Label_T;
		[System.NonSerialized]
		public UILabel Label_UILabel;
		[System.NonSerialized]
		public UISprite Bg_UISprite;
		[System.NonSerialized]
		public UIWidget Body_UIWidget;

		/// <summary>
		/// The background gets this depth and the label one above it, so the text draws over the
		/// background.
		/// </summary>
		private const int COMPONENT_DEPTH = 5000;
		private const float FADE_IN_TIME = 0.1f;
		private const float WAIT_TIME = 1.0f;
		private const float FADE_OUT_TIME = 0.5f;
		private readonly Vector2 BG_PADDING = new Vector2(10.0f, 10.0f);

		[System.NonSerialized]
		private Vector3 _originalPosition;
		[System.NonSerialized]
		private Transform _transform;
		[System.NonSerialized]
		private Coroutine _coroutine;

		public int width;
		public int height;

		/// <summary>
		/// Gathers the components into a name-keyed dictionary and assigns each field from it;
		/// setting instafound lets Spawn skip this work for an instance that is already bound.
		/// </summary>
		private void Instafind()
		{
			System.Collections.Generic.Dictionary<string, Component> dic;
			InstaFinderUtils.DicAll(gameObject, out dic);
			instafound = true;
			Label_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "Label_TinyLabel", dic);
			CmpInfoLabel_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CmpInfoLabel_T", dic);
			Body_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Body_T", dic);
			Bg_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Bg_T", dic);
			Label_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Label_T", dic);
			Label_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Label_UILabel", dic);
			Bg_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Bg_UISprite", dic);
			Body_UIWidget = InstaFinderUtils.SetField<UIWidget>(CMP_NAME, "Body_UIWidget", dic);
		}

		public static CmpInfoLabel Spawn(Transform parent, int panelOrder = 0)
		{
			var cmp = UIComponents.ObjFromPrefab<CmpInfoLabel>(ref prefab, CMP_NAME, parent);
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}
			cmp.Initialize();
			// A panelOrder of zero or less adds no UIPanel and leaves sorting to the parent.
			if (panelOrder > 0)
			{
				var panel = cmp.gameObject.GetOrAddComponent<UIPanel>();
				panel.sortingOrder = panelOrder;
			}
			return cmp;
		}

		private void Initialize()
		{
			_transform = transform;
			Bg_UISprite.depth = COMPONENT_DEPTH;
			Label_UILabel.depth = COMPONENT_DEPTH + 1;
			Label_TinyLabel.overRidingAlpha = true;
			_originalPosition = _transform.localPosition;

			// Hidden only while playing; ShowInfoLabel activates the object again.
			if (Application.isPlaying)
			{
				gameObject.SetActive(false);
			}
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}

		/// <summary>
		/// Takes the field by ref so that clearing it here also clears the caller's field, and a
		/// later call sees nothing left to stop.
		/// </summary>
		private void CleanupCoroutine(ref Coroutine cr)
		{
			if (cr != null)
			{
				Game.StopCR(cr);
				cr = null;
			}
		}

		public void ShowInfoLabel(string text)
		{
			CleanupCoroutine(ref _coroutine);
			gameObject.SetActive(true);
			_coroutine = Game.StartCR(ShowCR(text));
		}

		private IEnumerator ShowCR(string text)
		{
			Label_UILabel.text = text;

			// The size is read after the text is set, e.g. printed 120.4 x 30 gives a 130 x 40
			// background, since the cast drops the fraction.
			var labelSize = Label_UILabel.printedSize;
			width = (int)(labelSize.x + BG_PADDING.x);
			height = (int)(labelSize.y + BG_PADDING.y);
			Bg_UISprite.SetDimensions(width, height);

			// Starts transparent so the fade begins from nothing.
			Body_UIWidget.alpha = 0f;

			// Runs about 1.6 seconds in total: 0.1 s fade in, 1 s hold, 0.5 s fade out.
			yield return Coroutines.Fade(Body_UIWidget, 0f, 1f, FADE_IN_TIME);

			yield return new WaitForSeconds(WAIT_TIME);

			yield return Coroutines.Fade(Body_UIWidget, 1f, 0f, FADE_OUT_TIME);
		}
	}
}
