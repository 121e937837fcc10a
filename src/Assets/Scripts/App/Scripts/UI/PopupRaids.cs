using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The guild raids: a tap on one shows its name, description, difficulty, the members and guild level it needs and
	/// its key. Children: "RaidsGrid" (UIGrid) holding "RaidTemplate" (UISprite, TinyButton), a button copied per raid
	/// (named "Raid").
	/// </summary>
	public class PopupRaids : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public UIGrid RaidsGrid_UIGrid;
		[NonSerialized] public Transform RaidTemplate_T;
		[NonSerialized] public UILabel RaidName_UILabel;
		[NonSerialized] public UILabel RaidDescription_UILabel;
		[NonSerialized] public UILabel Difficulty_UILabel;
		[NonSerialized] public UILabel RequiredMembers_UILabel;
		[NonSerialized] public UILabel RequiredLevel_UILabel;
		[NonSerialized] public UISprite KeyIcon_UISprite;
		[NonSerialized] public UILabel KeyCost_UILabel;
		[NonSerialized] public TinyButton CloseButton_TinyButton;

		List<GameObject> _rows = new List<GameObject>();

		void Awake()
		{
			InstaFindFields();
			CloseButton_TinyButton.clickCallback = Close;
			RaidTemplate_T.gameObject.SetActive(false);
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			List<RaidDef> raids = DefManager.GetRaidDefs();
			if (_rows.Count == 0)
			{
				for (int i = 0; i < raids.Count; i++)
				{
					RaidDef raid = raids[i];
					GameObject row = Instantiate(RaidTemplate_T.gameObject, RaidsGrid_UIGrid.transform);
					row.name = "Raid";
					row.SetActive(true);
					row.GetComponent<UISprite>().spriteName = raid.GetIcon();
					row.GetComponent<TinyButton>().clickCallback = () => ShowRaid(raid);
					_rows.Add(row);
				}
				RaidsGrid_UIGrid.Reposition();
			}
			if (raids.Count > 0)
			{
				ShowRaid(raids[0]);
			}
		}

		void ShowRaid(RaidDef raid)
		{
			RaidName_UILabel.text = raid.LocalizedName;
			RaidDescription_UILabel.text = raid.LocalizedDescription;
			Difficulty_UILabel.text = raid.difficulty.ToString();
			RequiredMembers_UILabel.text = raid.requiredMembers.ToString();
			RequiredLevel_UILabel.text = raid.requiredGuildLevel.ToString();
			KeyIcon_UISprite.spriteName = raid.GetRaidKeyIcon();
			KeyCost_UILabel.text = raid.keyCost.ToString();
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
