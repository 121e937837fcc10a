using System;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// At a fishing nook out of fish or with a broken rod: pay gems, watch an ad (while one can be shown) or leave.
	/// A forced popup has no ad. Children: "GemsButton", "AdButton", "LeaveButton" (TinyButton), "Percent" (UISprite, filled).
	/// </summary>
	public class PopupGemsAdOrLeave : UIBase
	{
		public static PopupGemsAdOrLeave instance;
		public static bool onScreen;

		[NonSerialized] public TinyButton GemsButton_TinyButton;
		[NonSerialized] public TinyButton AdButton_TinyButton;
		[NonSerialized] public TinyButton LeaveButton_TinyButton;
		[NonSerialized] public UISprite Percent_UISprite;

		UIGemsAdOrLeaveRequest _request;

		void Awake()
		{
			instance = this;
			InstaFindFields();
			GemsButton_TinyButton.clickCallback = () => Choose(true);
			AdButton_TinyButton.clickCallback = WatchAd;
			LeaveButton_TinyButton.clickCallback = Leave;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			_request = request as UIGemsAdOrLeaveRequest;
			onScreen = true;
			Percent_UISprite.fillAmount = _request.percent;
			AdButton_TinyButton.EnableButton(!_request.forced && AdManager.CanShowAd());
		}

		void Choose(bool forGems)
		{
			if (_request.requestType == GemsAdOrLeaveRequestType.RestockNook)
			{
				FishingManager.RestockRequest(forGems);
			}
			else
			{
				FishingManager.RepairRodRequest(forGems);
			}
		}

		void WatchAd()
		{
			if (!AdManager.CanShowAd())
			{
				return;
			}
			AdManager.ShowRewardedVideo(rewarded =>
			{
				if (rewarded)
				{
					Choose(false);
				}
			});
		}

		void Leave()
		{
			Close();
			FishingManager.EndFishing(true);
		}

		public override void Cleanup()
		{
			base.Cleanup();
			onScreen = false;
		}
	}
}
