/*
 * A timed banner that opens, shows its text, holds, then closes again and deactivates itself at
 * the end. Show activates the root and starts ShowCR through Game.StartCR. ShowCR then runs the
 * frame size change and the text fades one after another.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using CALNEVEL.Utils;

namespace CALNEVEL
{
	public class CmpPathRevealed : TinyCmp
	{
		const string CMP_NAME = "CmpPathRevealed";
		static GameObject prefab;

		/// <summary>
		/// With these values the frame opens in 0.3 s and the text fades in over 0.5 s. It holds
		/// for 4 s, fades out over 0.5 s, and the frame closes in 0.3 s, about 5.6 s end to end.
		/// </summary>
		const float APPEAR_TIME = 0.3f;
		const float TEXT_FADE_TIME = 0.5f;
		const float SHOW_TIME = 4.0f;

		[System.NonSerialized] public bool instafound;
		[System.NonSerialized] public TinyLabel Body_TinyLabel;
		[System.NonSerialized] public Transform CmpPathRevealed_T;
		[System.NonSerialized] public Transform Frame_T;
		[System.NonSerialized] public Transform Body_T;
		[System.NonSerialized] public UILabel Body_UILabel;
		[System.NonSerialized] public UISprite Frame_UISprite;
		[System.NonSerialized] public UIWidget CmpPathRevealed_UIWidget;

		/// <summary>
		/// Frame size when open and when collapsed. ShowCR tweens between them in both directions.
		/// </summary>
		Vector2 _appearSize = new Vector2(100, 42);
		Vector2 _disappearSize = new Vector2(8, 4);

		void Instafind()
		{
			var components = new Dictionary<string, Component>();
			InstaFinderUtils.DicAll(gameObject, out components);
			instafound = true;
			Body_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "Body_TinyLabel", components);
			CmpPathRevealed_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CmpPathRevealed_T", components);
			Frame_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Frame_T", components);
			Body_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Body_T", components);
			Body_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Body_UILabel", components);
			Frame_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Frame_UISprite", components);
			CmpPathRevealed_UIWidget = InstaFinderUtils.SetField<UIWidget>(CMP_NAME, "CmpPathRevealed_UIWidget", components);
		}

		public static CmpPathRevealed Spawn(Transform parent)
		{
			var cmp = UIComponents.ObjFromPrefab<CmpPathRevealed>(ref prefab, CMP_NAME, parent) as CmpPathRevealed;
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}
			return cmp;
		}

		public void Show()
		{
			CmpPathRevealed_T.SetActive(true);
			Game.StartCR(ShowCR());
		}

		IEnumerator ShowCR()
		{
			// The body stays hidden while the frame grows, so the text never shows over a frame
			// smaller than its final size.
			Body_T.SetActive(false);
			yield return Game.StartCR(Coroutines.SizeChange(Frame_UISprite, _disappearSize, _appearSize, APPEAR_TIME));
			Body_T.SetActive(true);
			yield return Game.StartCR(Coroutines.Fade(Body_UILabel, 0f, 1f, TEXT_FADE_TIME));

			// The sound plays once the text is fully visible, at the start of the hold.
			Audio.PlaySound(SoundFXType.BattlePathRevealed);
			yield return new WaitForSeconds(SHOW_TIME);

			yield return Game.StartCR(Coroutines.Fade(Body_UILabel, 1f, 0f, TEXT_FADE_TIME));
			Body_T.SetActive(false);
			yield return Game.StartCR(Coroutines.SizeChange(Frame_UISprite, _appearSize, _disappearSize, APPEAR_TIME));
			// The root is switched off at the end, so Show must be called again to display it.
			CmpPathRevealed_T.SetActive(false);
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
