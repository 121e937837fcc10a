using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The list of languages to choose from (on the load screen and in the options). Choosing one makes it the
	/// current language and tells the owner. Prefab Resources/UI/Components/CmpLanguageSelector: a UIPanel on the root
	/// and a child "Grid" (UIGrid) holding one CmpLanguageOption per language.
	/// </summary>
	public class CmpLanguageSelector : TinyCmp
	{
		const string CMP_NAME = "CmpLanguageSelector";
		static GameObject prefab;

		[NonSerialized] public UIPanel panel;
		[NonSerialized] public UIGrid grid;

		List<CmpLanguageOption> _options = new List<CmpLanguageOption>();
		Action<LocalizedLanguage> _onSelected;

		public static CmpLanguageSelector Spawn(Transform parent, Action<LocalizedLanguage> onSelected)
		{
			CmpLanguageSelector cmp = UIComponents.ObjFromPrefab<CmpLanguageSelector>(ref prefab, CMP_NAME, parent) as CmpLanguageSelector;
			if (cmp.panel == null)
			{
				cmp.panel = cmp.gameObject.GetComponent<UIPanel>();
				cmp.grid = cmp.transform.Find("Grid").GetComponent<UIGrid>();
			}
			cmp._onSelected = onSelected;
			foreach (LocalizedLanguage language in Enum.GetValues(typeof(LocalizedLanguage)))
			{
				CmpLanguageOption option = CmpLanguageOption.Spawn(cmp.grid.transform);
				option.SetContent(language, LocalizationManager.currentLanguage, cmp.OptionClicked);
				cmp._options.Add(option);
			}
			cmp.grid.Reposition();
			return cmp;
		}

		void OptionClicked(CmpLanguageOption option)
		{
			LocalizationManager.currentLanguage = option.language;
			Game.gameSettings.selectedLanguage = option.language;
			LocalizationChanged(option.language);
			if (_onSelected != null)
			{
				_onSelected(option.language);
			}
		}

		public void SetSortOrder(int sortingOrder)
		{
			panel.sortingOrder = sortingOrder;
		}

		public override void LocalizationChanged(LocalizedLanguage newLanguage)
		{
			base.LocalizationChanged(newLanguage);
			for (int i = 0; i < _options.Count; i++)
			{
				_options[i].LocalizationChanged(newLanguage);
			}
		}

		public override void Destroy()
		{
			base.Destroy();
			UIComponents.CleanupTinyCmpList(_options);
			_onSelected = null;
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
