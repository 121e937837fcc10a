using System;
using System.Collections;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// Asks the player to rate the game: Rate opens the store's rating (and never asks again), Later asks again after
	/// a few days, Never stops asking.
	/// </summary>
	public class PopupRateUs : UIBase
	{
		const int LATER_SECONDS = 3 * 24 * 60 * 60;

		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public TinyButton RateButton_TinyButton;
		[NonSerialized] public TinyButton LaterButton_TinyButton;
		[NonSerialized] public TinyButton NeverButton_TinyButton;

		void Awake()
		{
			InstaFindFields();
			RateButton_TinyButton.clickCallback = Rate;
			LaterButton_TinyButton.clickCallback = Later;
			NeverButton_TinyButton.clickCallback = Never;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			MetricManager.Submit(MetricType.RateUsShown);
		}

		void Rate()
		{
			MetricManager.Submit(MetricType.RatedUs);
			StopAsking();
			PlatformManager.Rate();
		}

		void Later()
		{
			MetricManager.Submit(MetricType.RateUsLater);
			Game.localDataInstance.laterSet = true;
			Game.localDataInstance.rateUsLaterUnixTimestamp = ServerManager.CurrentUnixTime + LATER_SECONDS;
			Game.SaveLocalDataToDisk();
			Close();
		}

		void Never()
		{
			MetricManager.Submit(MetricType.RateUsNever);
			StopAsking();
		}

		void StopAsking()
		{
			Game.localDataInstance.neverRateUs = true;
			Game.SaveLocalDataToDisk();
			Close();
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
