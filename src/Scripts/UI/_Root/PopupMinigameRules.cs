using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace CALNEVEL
{
	// The rules of the current minigame (Game.currentStats.currentMiniGameDef): its rules title and picture, and each
	// of its localized rules ("minigame_rules_ID_N"), one per line.
	public class PopupMinigameRules : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public UILabel Title_UILabel;
		[NonSerialized] public UISprite Icon_UISprite;
		[NonSerialized] public UILabel Rules_UILabel;
		[NonSerialized] public TinyButton OkButton_TinyButton;

		void Awake()
		{
			InstaFindFields();
			OkButton_TinyButton.clickCallback = Close;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			MinigameDef def = Game.currentStats.currentMiniGameDef;
			Title_UILabel.text = def.RulesTitle;
			Icon_UISprite.spriteName = def.RulesIcon;
			List<string> ruleTokens = LocalizationManager.GetTokensBeginningWith("minigame_rules_" + def.id + "_");
			StringBuilder rules = new StringBuilder();
			for (int i = 0; i < ruleTokens.Count; i++)
			{
				if (i > 0)
				{
					rules.Append('\n');
				}
				rules.Append(def.GetRule(i));
			}
			Rules_UILabel.text = rules.ToString();
		}

		public override IEnumerator TransInCR()
		{
			StartCoroutine(FadeInDimCR(BGDim_UISprite));
			Window_T.Pop(0.15f, 0.15f);
			yield return new WaitForSeconds(windowTransSpeed);
		}

		public override IEnumerator TransOutCR()
		{
			yield return FadeOutDimCR(BGDim_UISprite);
		}
	}
}
