// Stand-in for the Chartboost SDK (ChartboostSDK): it initializes, no ad is ever cached, and showing one answers
// didFailToLoadInterstitial or didFailToLoadRewardedVideo.
using System;
using UnityEngine;

namespace ChartboostSDK
{
	public enum CBImpressionError
	{
		NoAdFound
	}

	public class CBLocation
	{
		public static readonly CBLocation GameScreen = new CBLocation("Game Screen");

		private readonly string _name;

		private CBLocation(string name)
		{
			_name = name;
		}

		public override string ToString()
		{
			return _name;
		}
	}

	public class Chartboost : MonoBehaviour
	{
		public static event Action<bool> didInitialize;
		public static event Action didPauseClickForConfirmation;
		public static event Action<CBLocation> didCacheInterstitial;
		public static event Action<CBLocation> didDisplayInterstitial;
		public static event Action<CBLocation> didClickInterstitial;
		public static event Action<CBLocation> didCloseInterstitial;
		public static event Action<CBLocation> didDismissInterstitial;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
		public static event Action<CBLocation> didCacheRewardedVideo;
		public static event Action<CBLocation> didDisplayRewardedVideo;
		public static event Action<CBLocation> didClickRewardedVideo;
		public static event Action<CBLocation> didCloseRewardedVideo;
		public static event Action<CBLocation> didDismissRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
		public static event Action<CBLocation> didCacheInPlay;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInPlay;
		public static event Action<CBLocation, CBImpressionError> didFailToRecordClick;
		public static event Action<CBLocation> willDisplayVideo;

		private void Start()
		{
			didInitialize?.Invoke(true);
		}

		public static bool hasInterstitial(CBLocation location)
		{
			return false;
		}

		public static void cacheInterstitial(CBLocation location)
		{
			Debug.Log("[Chartboost] no interstitial to cache at " + location);
		}

		public static void showInterstitial(CBLocation location)
		{
			didFailToLoadInterstitial?.Invoke(location, CBImpressionError.NoAdFound);
		}

		public static bool hasRewardedVideo(CBLocation location)
		{
			return false;
		}

		public static void cacheRewardedVideo(CBLocation location)
		{
			Debug.Log("[Chartboost] no rewarded video to cache at " + location);
		}

		public static void showRewardedVideo(CBLocation location)
		{
			didFailToLoadRewardedVideo?.Invoke(location, CBImpressionError.NoAdFound);
		}
	}
}
