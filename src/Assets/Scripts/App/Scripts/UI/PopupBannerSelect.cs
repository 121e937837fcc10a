using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// The banners a guild member can show behind their name: a tap sets the player's banner on the server. Once
	// closed, the popup it was opened from (returnRequest) comes back. Children: "BannersGrid" (UIGrid) holding
	// "BannerTemplate" (UISprite, TinyButton), a button copied per banner (named "Banner").
	public class PopupBannerSelect : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public UIGrid BannersGrid_UIGrid;
		[NonSerialized] public Transform BannerTemplate_T;
		[NonSerialized] public UISprite Selected_UISprite;
		[NonSerialized] public TinyUIAnim Spinner_TinyUIAnim;
		[NonSerialized] public TinyButton CloseButton_TinyButton;

		List<GameObject> _rows = new List<GameObject>();
		UIRequest _returnRequest;
		bool _inServerRequest;

		void Awake()
		{
			InstaFindFields();
			CloseButton_TinyButton.clickCallback = CloseThis;
			BannerTemplate_T.gameObject.SetActive(false);
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			_returnRequest = (request as UIBannerSelectRequest).returnRequest;
			Selected_UISprite.spriteName = PlayerManager.GuildMemberData != null ? PlayerManager.GuildMemberData.bannerSpriteName : string.Empty;
			_inServerRequest = false;
			UIComponents.HideSpinner(Spinner_TinyUIAnim);
			if (_rows.Count > 0)
			{
				return;
			}
			GuildBannerDef[] banners = DefManager.GetGuildBanners();
			for (int i = 0; i < banners.Length; i++)
			{
				int bannerId = banners[i].id;
				GameObject row = Instantiate(BannerTemplate_T.gameObject, BannersGrid_UIGrid.transform);
				row.name = "Banner";
				row.SetActive(true);
				row.GetComponent<UISprite>().spriteName = banners[i].bannerSpriteName;
				row.GetComponent<TinyButton>().clickCallback = () => SelectBanner(bannerId);
				_rows.Add(row);
			}
			BannersGrid_UIGrid.Reposition();
		}

		void SelectBanner(int bannerId)
		{
			if (_inServerRequest || !PlayerManager.IsInGuild())
			{
				return;
			}
			_inServerRequest = true;
			UIComponents.ShowSpinner(Spinner_TinyUIAnim);
			ChangeMemberBannerRequest request = new ChangeMemberBannerRequest
			{
				function = "GuildService.ChangeMemberBanner",
				guildId = PlayerManager.GuildData.id,
				bannerId = bannerId
			};
			ServerManager.SendRequest(request, OnBannerChanged, error =>
			{
				_inServerRequest = false;
				UIComponents.HideSpinner(Spinner_TinyUIAnim);
			});
		}

		void OnBannerChanged(string json)
		{
			_inServerRequest = false;
			UIComponents.HideSpinner(Spinner_TinyUIAnim);
			ChangeMemberBannerResponse response = JsonUtility.FromJson<ChangeMemberBannerResponse>(json);
			if (!response.success)
			{
				return;
			}
			GuildMemberData[] members = PlayerManager.GuildData.members;
			for (int i = 0; i < members.Length; i++)
			{
				if (members[i].playerId == PlayerManager.PlayerId)
				{
					members[i].bannerId = response.bannerId;
				}
			}
			PlayerManager.GuildMemberData.bannerId = response.bannerId;
			CloseThis();
		}

		void CloseThis()
		{
			if (!_inServerRequest)
			{
				Close();
			}
		}

		public override void Cleanup()
		{
			base.Cleanup();
			if (_returnRequest != null)
			{
				UI.PopupRequests.Enqueue(_returnRequest);
				_returnRequest = null;
			}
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
