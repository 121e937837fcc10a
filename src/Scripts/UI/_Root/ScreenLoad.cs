using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The screen shown while the game loads (Game's start): a bar filled item by item with the current step's text,
	/// the player's id, and the first time a choice of language. It closes itself when the loading ends.
	/// </summary>
	public class ScreenLoad : UIBase
	{
		public const float FADE_OUT_TIME = 0.3f;

		public static ScreenLoad instance;

		[NonSerialized] public bool languageSelected;
		[NonSerialized] public Transform LoadingContent_T;
		[NonSerialized] public Transform LanguageSelectorContainer_T;
		[NonSerialized] public UISprite LoadingBar_UISprite;
		[NonSerialized] public TinyLabel LoadingLabel_TinyLabel;
		[NonSerialized] public UILabel PlayerId_UILabel;

		int _itemCount;
		int _itemsLoaded;
		CmpLanguageSelector _languageSelector;

		void Awake()
		{
			instance = this;
			Dictionary<string, Component> d;
			InstaFinderUtils.DicAll(gameObject, out d);
			LoadingContent_T = InstaFinderUtils.SetField<Transform>("ScreenLoad", "LoadingContent_T", d);
			LanguageSelectorContainer_T = InstaFinderUtils.SetField<Transform>("ScreenLoad", "LanguageSelectorContainer_T", d);
			LoadingBar_UISprite = InstaFinderUtils.SetField<UISprite>("ScreenLoad", "LoadingBar_UISprite", d);
			LoadingLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("ScreenLoad", "LoadingLabel_TinyLabel", d);
			PlayerId_UILabel = InstaFinderUtils.SetField<UILabel>("ScreenLoad", "PlayerId_UILabel", d);
		}

		public override bool SceneCanBeClicked()
		{
			return false;
		}

		public void StartLoading(int itemCount)
		{
			_itemCount = itemCount;
			_itemsLoaded = 0;
			LoadingBar_UISprite.fillAmount = 0f;
			PlayerId_UILabel.text = string.Empty;
		}

		public void ItemLoaded()
		{
			_itemsLoaded++;
			LoadingBar_UISprite.fillAmount = _itemCount > 0 ? Mathf.Clamp01(_itemsLoaded / (float)_itemCount) : 1f;
		}

		public void SetLoadingToken(string token)
		{
			LoadingLabel_TinyLabel.Token = token;
		}

		public void ShowLoadingContent(bool show)
		{
			LoadingContent_T.gameObject.SetActive(show);
			LanguageSelectorContainer_T.gameObject.SetActive(!show);
		}

		// the first time, the player picks the language before the loading goes on
		public void DetectLanguage()
		{
			languageSelected = false;
			LanguageSelectorContainer_T.gameObject.SetActive(true);
			if (_languageSelector == null)
			{
				_languageSelector = CmpLanguageSelector.Spawn(LanguageSelectorContainer_T, LanguageSelected);
				_languageSelector.SetSortOrder(panel.sortingOrder + 1);
			}
		}

		void LanguageSelected(LocalizedLanguage language)
		{
			Game.gameSettings.initialLanguageSet = true;
			Game.SaveGameSettingsToDisk();
			UI.LocalizationChanged(language);
			_languageSelector.Destroy();
			_languageSelector = null;
			ShowLoadingContent(true);
			languageSelected = true;
		}

		public void SetPlayerIdLabel()
		{
			PlayerId_UILabel.text = PlayerManager.PlayerId.ToString();
		}

		public void EndLoading()
		{
			LoadingBar_UISprite.fillAmount = 1f;
			Close();
		}

		public override IEnumerator TransOutCR()
		{
			for (float t = 0f; t < FADE_OUT_TIME; t += Time.unscaledDeltaTime)
			{
				panel.alpha = 1f - t / FADE_OUT_TIME;
				yield return null;
			}
			panel.alpha = 0f;
		}
	}
}
