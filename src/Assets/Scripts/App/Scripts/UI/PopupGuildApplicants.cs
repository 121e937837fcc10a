using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// The players who applied to a guild, from the server; the guild's leader or commander accepts (the player joins
	// the guild) or rejects each one. Children: "ApplicantsGrid" (UIGrid) holding "ApplicantTemplate" (UILabel), a row
	// copied per applicant (named "Applicant"), with its "AcceptButton" and "RejectButton" (TinyButton).
	public class PopupGuildApplicants : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public UIGrid ApplicantsGrid_UIGrid;
		[NonSerialized] public Transform ApplicantTemplate_T;
		[NonSerialized] public TinyUIAnim Spinner_TinyUIAnim;
		[NonSerialized] public TinyButton CloseButton_TinyButton;

		List<GameObject> _rows = new List<GameObject>();
		int _guildId;
		bool _inServerRequest;

		void Awake()
		{
			InstaFindFields();
			CloseButton_TinyButton.clickCallback = Close;
			ApplicantTemplate_T.gameObject.SetActive(false);
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			_guildId = (request as UIGuildApplicantsPopupRequest).guildId;
			ShowApplicants(new GuildMemberData[0]);
			Send(new GuildApplicantsRequest { function = "GuildService.GetApplicants", guildId = _guildId });
		}

		void Send(GuildApplicantsRequest request)
		{
			_inServerRequest = true;
			UIComponents.ShowSpinner(Spinner_TinyUIAnim);
			ServerManager.SendRequest(request, OnResponse, error =>
			{
				_inServerRequest = false;
				UIComponents.HideSpinner(Spinner_TinyUIAnim);
			});
		}

		void OnResponse(string json)
		{
			_inServerRequest = false;
			UIComponents.HideSpinner(Spinner_TinyUIAnim);
			GuildApplicantsResponse response = JsonUtility.FromJson<GuildApplicantsResponse>(json);
			if (!response.success)
			{
				return;
			}
			if (response.members != null && response.members.Length > 0 && PlayerManager.IsInGuild() && PlayerManager.GuildData.id == _guildId)
			{
				PlayerManager.GuildData.members = response.members;
				if (InnerScreenGuild.instance != null)
				{
					InnerScreenGuild.instance.RefreshMainContent();
				}
			}
			ShowApplicants(response.applicants != null ? response.applicants : new GuildMemberData[0]);
		}

		void ShowApplicants(GuildMemberData[] applicants)
		{
			for (int i = 0; i < _rows.Count; i++)
			{
				_rows[i].transform.SetParent(null);
				Destroy(_rows[i]);
			}
			_rows.Clear();
			GuildRank selfRank = PlayerManager.GuildMemberData != null ? PlayerManager.GuildMemberData.rank : GuildRank.Member;
			bool canRespond = PlayerManager.IsInGuild() && PlayerManager.GuildData.id == _guildId
				&& (selfRank == GuildRank.Leader || selfRank == GuildRank.Commander);
			for (int i = 0; i < applicants.Length; i++)
			{
				GuildMemberData applicant = applicants[i];
				GameObject row = Instantiate(ApplicantTemplate_T.gameObject, ApplicantsGrid_UIGrid.transform);
				row.name = "Applicant";
				row.SetActive(true);
				row.GetComponent<UILabel>().text = applicant.displayData.name + "  "
					+ LocalizationManager.GetLevelAndClassString(applicant.displayData.level, applicant.displayData.classDefId);
				SetUpResponse(row.transform.Find("AcceptButton"), canRespond, applicant.playerId, true);
				SetUpResponse(row.transform.Find("RejectButton"), canRespond, applicant.playerId, false);
				_rows.Add(row);
			}
			ApplicantsGrid_UIGrid.Reposition();
		}

		void SetUpResponse(Transform button, bool canRespond, int applicantId, bool accept)
		{
			button.gameObject.SetActive(canRespond);
			button.GetComponent<TinyButton>().clickCallback = () =>
			{
				if (!_inServerRequest)
				{
					Send(new GuildApplicantsRequest
					{
						function = "GuildService.RespondToApplicant", guildId = _guildId, applicantId = applicantId, accept = accept
					});
				}
			};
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
