using System;
using System.Collections;
using System.Collections.Generic;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The banner telling that a quest is complete: it fades in over the screens, stays and fades out, then onClose
	/// (set by whoever waits for it) runs. Prefab Resources/UI/Components/CmpQuestComplete: a UIWidget on the root;
	/// children "Title" and "Name" (UILabel).
	/// </summary>
	public class CmpQuestComplete : TinyCmp
	{
		const string CMP_NAME = "CmpQuestComplete";
		static GameObject prefab;

		public static CmpQuestComplete instance;
		public static bool showingCmp;
		public static Action onClose;

		[NonSerialized] public UIWidget main;
		[NonSerialized] public UILabel Title_UILabel;
		[NonSerialized] public UILabel Name_UILabel;

		public static void ShowQuestComplete(QuestCompleteParams showParams, string title, string name)
		{
			if (instance == null)
			{
				instance = UIComponents.ObjFromPrefab<CmpQuestComplete>(ref prefab, CMP_NAME, UI.labelOverlay.cachedTransform) as CmpQuestComplete;
				Dictionary<string, Component> dic;
				InstaFinderUtils.DicAll(instance.gameObject, out dic);
				instance.main = instance.gameObject.GetComponent<UIWidget>();
				instance.Title_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Title_UILabel", dic);
				instance.Name_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Name_UILabel", dic);
			}
			instance.gameObject.SetActive(true);
			instance.Title_UILabel.text = title;
			instance.Name_UILabel.text = name;
			showingCmp = true;
			Game.StartCR(instance.ShowCR(showParams));
		}

		IEnumerator ShowCR(QuestCompleteParams showParams)
		{
			Audio.PlaySound(SoundFXType.UiAchievementCompleted);
			yield return Coroutines.Fade(main, 0f, 1f, showParams.fadeInTime);
			yield return new WaitForSeconds(showParams.displayTime);
			yield return Coroutines.Fade(main, 1f, 0f, showParams.fadeOutTime);
			gameObject.SetActive(false);
			showingCmp = false;
			Action closed = onClose;
			onClose = null;
			if (closed != null)
			{
				closed();
			}
		}
	}
}
