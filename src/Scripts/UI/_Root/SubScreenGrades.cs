using System;
using System.Collections;
using UnityEngine;

namespace CALNEVEL
{
	// The grade of the area just crossed: its name, the monsters killed, the time taken, the rank in stars and the
	// bonus gold the rank earned, which the player gets when it shows.
	public class SubScreenGrades : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Main_T;
		[NonSerialized] public UILabel AreaName_UILabel;
		[NonSerialized] public UILabel KillsVal_UILabel;
		[NonSerialized] public UILabel TimeVal_UILabel;
		[NonSerialized] public UILabel BonusGold_UILabel;
		[NonSerialized] public UISprite Star1_UISprite;
		[NonSerialized] public UISprite Star2_UISprite;
		[NonSerialized] public UISprite Star3_UISprite;
		[NonSerialized] public TinyButton ContinueButton_TinyButton;

		void Awake()
		{
			InstaFindFields();
			transInPos = UIPosition.BottomCenter;
			transOutPos = UIPosition.BottomCenter;
			ContinueButton_TinyButton.clickCallback = Close;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			SubscreenGradesRequest grades = request as SubscreenGradesRequest;
			AreaName_UILabel.text = grades.area.Name;
			KillsVal_UILabel.text = grades.kills.ToCommaString();
			TimeVal_UILabel.text = TimeSpan.FromSeconds(grades.time).ToHMSTimeLeftString();
			BonusGold_UILabel.text = LocalizationManager.GetText("ui_common_gold_bonus").Replace("{AMOUNT}", grades.bonusGold.ToCommaString());
			UISprite[] stars = { Star1_UISprite, Star2_UISprite, Star3_UISprite };
			for (int i = 0; i < stars.Length; i++)
			{
				stars[i].SetActive(i < grades.rank);
			}
			if (grades.bonusGold > 0)
			{
				PlayerManager.ModifyGold(grades.bonusGold);
			}
		}

		public override IEnumerator TransInCR()
		{
			StartCoroutine(FadeInDimCR(BGDim_UISprite));
			yield return MoveInCR(Main_T);
		}

		public override IEnumerator TransOutCR()
		{
			StartCoroutine(FadeOutDimCR(BGDim_UISprite));
			yield return MoveOutCR(Main_T);
		}
	}
}
