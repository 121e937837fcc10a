// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): it initializes, no ad ever loads, and showing
// one answers OnAdFailedToLoad.
using System;

namespace GoogleMobileAds.Api
{
	public static class MobileAds
	{
		internal static bool initialized;

		public static void Initialize(string appId)
		{
			initialized = !string.IsNullOrEmpty(appId);
		}

		internal static AdFailedToLoadEventArgs NoAdError()
		{
			return new AdFailedToLoadEventArgs { Message = initialized ? "No fill" : "MobileAds is not initialized" };
		}
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class Reward : EventArgs
	{
		public string Type { get; set; }
		public double Amount { get; set; }
	}

	public class InterstitialAd
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		public string adUnitId;

		public InterstitialAd(string adUnitId)
		{
			this.adUnitId = adUnitId;
		}

		public void LoadAd(AdRequest request)
		{
			OnAdFailedToLoad?.Invoke(this, MobileAds.NoAdError());
		}

		public bool IsLoaded()
		{
			return false;
		}

		public void Show()
		{
			OnAdFailedToLoad?.Invoke(this, MobileAds.NoAdError());
		}

		public void Destroy()
		{
			OnAdLoaded = null;
			OnAdFailedToLoad = null;
			OnAdOpening = null;
			OnAdClosed = null;
			OnAdLeavingApplication = null;
		}
	}

	public class RewardBasedVideoAd
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdStarted;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		private static RewardBasedVideoAd _instance;

		public static RewardBasedVideoAd Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new RewardBasedVideoAd();
				}
				return _instance;
			}
		}

		public void LoadAd(AdRequest request, string adUnitId)
		{
			OnAdFailedToLoad?.Invoke(this, MobileAds.NoAdError());
		}

		public bool IsLoaded()
		{
			return false;
		}

		public void Show()
		{
			OnAdFailedToLoad?.Invoke(this, MobileAds.NoAdError());
		}
	}
}
