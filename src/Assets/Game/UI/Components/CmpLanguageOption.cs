/*
 * One selectable row in a language list, showing a flag and a localized name and highlighting
 * itself when its language is the current one. Spawn wires the background button to ClickCallback,
 * which hands this option to the handler supplied in SetContent. SetContent stores the language
 * and handler, then Refresh redraws the highlight and label. LocalizationChanged redraws them
 * again when the game language switches, so the highlighted row follows the new choice.
 */
using CALNEVEL.Utils;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace CALNEVEL
{
	public class CmpLanguageOption : TinyCmp
	{
		const string CMP_NAME = "CmpLanguageOption";
		static GameObject prefab;

		[System.NonSerialized] public bool instafound;
		[System.NonSerialized] public BoxCollider2D BG_BoxCollider2D;
		[System.NonSerialized] public TinyButton BG_TinyButton;
		[System.NonSerialized] public TinyLabel LanguageLabel_TinyLabel;
		[System.NonSerialized] public Transform CmpLanguageOption_T;
		[System.NonSerialized] public Transform BG_T;
		[System.NonSerialized] public Transform LanguageLabel_T;
		[System.NonSerialized] public Transform FlagIcon_T;
		[System.NonSerialized] public UIDragScrollView BG_UIDragScrollView;
		[System.NonSerialized] public UILabel LanguageLabel_UILabel;
		[System.NonSerialized] public UISprite BG_UISprite;
		[System.NonSerialized] public UISprite FlagIcon_UISprite;

		public LocalizedLanguage language;
		System.Action<CmpLanguageOption> _clickCallback;

		void Instafind()
		{
			var components = new Dictionary<string, Component>();
			InstaFinderUtils.DicAll(gameObject, out components);
			instafound = true;
			// These lookups use the dictionary indexer directly, so a missing key throws
			// KeyNotFoundException instead of leaving the field null.
			BG_BoxCollider2D = components["BG_BoxCollider2D"] as BoxCollider2D;
			BG_TinyButton = components["BG_TinyButton"] as TinyButton;
			LanguageLabel_TinyLabel = components["LanguageLabel_TinyLabel"] as TinyLabel;
			CmpLanguageOption_T = components["CmpLanguageOption_T"] as Transform;
			BG_T = components["BG_T"] as Transform;
			LanguageLabel_T = components["LanguageLabel_T"] as Transform;
			FlagIcon_T = components["FlagIcon_T"] as Transform;
			BG_UIDragScrollView = components["BG_UIDragScrollView"] as UIDragScrollView;
			LanguageLabel_UILabel = components["LanguageLabel_UILabel"] as UILabel;
			BG_UISprite = components["BG_UISprite"] as UISprite;
			FlagIcon_UISprite = components["FlagIcon_UISprite"] as UISprite;
		}

		public static CmpLanguageOption Spawn(Transform parent)
		{
			var cmp = UIComponents.ObjFromPrefab<CmpLanguageOption>(ref prefab, CMP_NAME, parent) as CmpLanguageOption;
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}

			cmp.BG_TinyButton.clickCallback = cmp.ClickCallback;
			return cmp;
		}

		public override void LocalizationChanged(LocalizedLanguage newLanguage)
		{
			base.LocalizationChanged(newLanguage);
			Refresh(newLanguage);
		}

		public void Refresh(LocalizedLanguage currentLanguage)
		{
			// The option matching currentLanguage gets the blue frame and outlined text, and every
			// other option gets the plain frame and black stroke. The label key is built from the
			// enum's numeric value: value 3 gives ui_common_language_token_3.
			BG_UISprite.spriteName = language == currentLanguage ? "frame_blue" : "frame_achievement";
			LanguageLabel_TinyLabel.Stroke = (language == currentLanguage ? UILabelStrokeType.Outline_Black : UILabelStrokeType.Black);
			LanguageLabel_UILabel.text = LocalizationManager.GetText("ui_common_language_token_" + ((int)language).ToString());
		}

		public void SetContent(LocalizedLanguage language, LocalizedLanguage currentLanguage, System.Action<CmpLanguageOption> clickCallback)
		{
			// The field must be set before Refresh, which compares it against currentLanguage.
			this.language = language;
			this._clickCallback = clickCallback;
			// The flag sprite name uses the lowercased enum name, so a member named French gives
			// icon_flag_french.
			FlagIcon_UISprite.spriteName = "icon_flag_" + language.ToString().ToLower();
			Refresh(currentLanguage);
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
			// The handler is dropped so a reused instance cannot call the old handler before
			// SetContent supplies a new one.
			_clickCallback = null;
		}

		void ClickCallback()
		{
			_clickCallback.SafeInvoke(this);
		}
	}
}
