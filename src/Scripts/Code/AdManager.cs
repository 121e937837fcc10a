/*
 * Shows rewarded videos and interstitials through Unity Ads, Chartboost and AdMob. For each
 * request it picks the first network in a priority list whose ad is already loaded. Initialize
 * must run first: it stores that list, sets the AdMob ids, starts each SDK, subscribes to
 * Chartboost events and begins caching. The static flags showingAd and showingInterstitial, plus
 * the pending reward callback, block any new show request while they are set. Each network's
 * finish, skip, failure or close handler clears them, and the rewarded paths pass true or false to
 * the callback or drop it before nulling it. After an ad ends or cannot be shown, the matching
 * load or cache call runs again so a later request can find a loaded ad.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using ChartboostSDK;
using UnityEngine.Advertisements;
/*
 *  AdManager
 *
 *  Handles requesting and promoting/playing ads/videos.
 *  
 *  Unity/Chartboost mediation with Promote/Ready state
 *
 *	Note: Assumes the adMobObject and ChartBoost object is singleton and won't'
 *	be destroyed when new scenes are loaded.
 *
 */
using CALNEVEL;

namespace CALNEVEL
{
	public static class AdManager 
	{
		// Ad network placement Ids
		const string RewardedPlacementId = "rewardedVideo";
		const string InterstitialPlacementId = "interstitialVideo";
		const string IAPPromoPlacementId = "defenderBundle";

		/// <summary>
		/// Holds the caller's reward handler while a rewarded video is in flight. While it is
		/// non-null, CanShowAd returns false, so every path that ends a video must set it back to
		/// null or all later ads stay blocked.
		/// </summary>
		static Action<bool> currentRewardCallback;

		public static string adMobPublisherId = "YOUR_ADMOB_PUBLISHER_ID";
		/// <summary>
		/// Overwritten by InitializeAdMob before MobileAds is initialized, and read again by each
		/// interstitial or rewarded load.
		/// </summary>
		public static string adMobAppId = "unexpected_platform"; // set from code
		public static string adMobInterAdId = "unexpected_platform"; // set from code
		public static string adMobRVAdId = "unexpected_platform"; // set from code

		/// <summary>
		/// Replaced on every CacheInterstitials call, which destroys the previous instance first.
		/// </summary>
		static InterstitialAd adMobInterstitialAd;
		/// <summary>
		/// Taken from the RewardBasedVideoAd singleton in InitializeAdMob; if that is null, AdMob
		/// rewarded videos never report ready and loads are skipped.
		/// </summary>
		private static RewardBasedVideoAd adMobRewardedVideo;


        /// <summary>
        /// Priority order for both ad kinds: the network lookups return the first entry whose ad is
        /// loaded. For example, with [Chartboost, Unity] and both loaded, Chartboost is chosen.
        /// </summary>
        static List<AdNetworkType> AdNetworks;
		/// <summary>
		/// True from the moment a rewarded video is handed to a network until that network reports
		/// the video has ended or failed.
		/// </summary>
		public static bool showingAd;
		public static bool showingInterstitial;

		/// <summary>
		/// Must run before any show or readiness call, because the network list and AdMob ids used
		/// by those calls are set here. Chartboost can be added more than once only if the
		/// component lookup fails, so AdPersistentParent should be the same object on every call.
		/// </summary>
		public static void Initialize(Transform AdPersistentParent , List<AdNetworkType> AdNetworks) 
		{
			AdManager.AdNetworks = AdNetworks;

            //unity
            Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID"); // let it cache for unity

            showingAd = false;
            //adMob init
            InitializeAdMob();

            //chartboost 
            AdPersistentParent.GetOrAddComponent<Chartboost>();
            // Chartboost caching is requested here, after Chartboost reports initialization. The
            // handler asks for the first rewarded video and caches interstitials again.
            Chartboost.didInitialize += (Success) => 
			{
				Debug.Log($"[AdManager] Initialize: Chartboost Initialization Result: {Success}");
                // Request the first rewarded video.
                if (!Chartboost.hasRewardedVideo (CBLocation.GameScreen)) 
				{
                    Chartboost.cacheRewardedVideo (CBLocation.GameScreen);
                }

                // load interstital videos for all sdks
                CacheInterstitials();
			};
			// A completed Chartboost video grants the reward through CBHandleVideoWatch. A load
			// failure only clears the busy state.
			Chartboost.didCompleteRewardedVideo += CBHandleVideoWatch;
			Chartboost.didFailToLoadRewardedVideo += CBVideoFailReload;
			// Load failure, dismiss, close and display of a Chartboost interstitial all go to
			// FinishedInterstitial. As a result, showingInterstitial is cleared as soon as the
			// interstitial appears, not only when it closes.
			Chartboost.didFailToLoadInterstitial += (location, error) => {
				FinishedInterstitial ("didFailToLoadInterstitial : Error"+error.ToString());
			};
			Chartboost.didDismissInterstitial += (location) => {
				FinishedInterstitial ("didDismissInterstitial");
			};
			Chartboost.didCloseInterstitial += (location) => {
				FinishedInterstitial ("didCloseInterstitial");
			};
			Chartboost.didClickInterstitial += (CBLocation location) => {
				Debug.Log ("[Chartboost] - didClickInterstitial() - Location: " + location);
			};
			Chartboost.didCacheInterstitial += (CBLocation location) => {
				Debug.Log ("[Chartboost] - didCacheInterstitial() - Location: " + location);
			};
			Chartboost.didDisplayInterstitial += (CBLocation location) => {
				FinishedInterstitial ("didDisplayInterstitial");
			};
			Chartboost.didFailToRecordClick += (location, error) => {
				Debug.Log ("[Chartboost] - didFailToRecordClick() - Location: " + location + ", error: " + error);
			};
			Chartboost.didDismissRewardedVideo += (CBLocation location) => {
				Debug.Log ("[Chartboost] - didDismissRewardedVideo() - Location: " + location);
			};
			Chartboost.didCloseRewardedVideo += (CBLocation location) => {
				Debug.Log ("[Chartboost] - didCloseRewardedVideo() - Location: " + location);
			};
			Chartboost.didClickRewardedVideo += (CBLocation location) => {
				Debug.Log ("[Chartboost] - didClickRewardedVideo() - Location: " + location);
			};
			Chartboost.didCacheRewardedVideo += (CBLocation location) => {
				Debug.Log ("[Chartboost] - didCacheRewardedVideo() - Location: " + location);
			};
			Chartboost.didDisplayRewardedVideo += (CBLocation location) => {
				Debug.Log ("[Chartboost] - didDisplayRewardedVideo() - Location: " + location);
			};

			Chartboost.didCacheInPlay += (CBLocation location) => {
				Debug.Log ("[Chartboost] - didCacheInPlay() - Location: " + location);
			};
			Chartboost.didFailToLoadInPlay += (location,error) => {
				Debug.Log ("[Chartboost] - didFailToLoadInPlay() - Location: " + location + ", error: " + error);
			};
			Chartboost.didPauseClickForConfirmation += () => {
				Debug.Log ("[Chartboost] - didPauseClickForConfirmation");
			};
			Chartboost.willDisplayVideo += (CBLocation location) => {
				Debug.Log("[Chartboost] - willDisplayVideo() - Location: " + location);
			};

            // if we left cached from before, go ahead and cache
            CacheInterstitials();

        }

        /// <summary>
        /// True only when no rewarded video or interstitial is marked as showing and no reward
        /// callback is pending. For example, once a Chartboost rewarded video starts, this stays
        /// false until CBHandleVideoWatch or CBVideoFailReload runs.
        /// </summary>
        public static bool CanShowAd() {
			return !showingAd && !showingInterstitial && currentRewardCallback == null;
		}

		/// <summary>
		/// Interstitials are allowed only for players whose total spend is below
		/// adInterNotShowCost. With a threshold of 5, a player who has spent 4 sees them and one
		/// who has spent 5 does not.
		/// </summary>
		public static bool CanShowInterstitial() {
			bool shouldShow = false;
			int totalSpent = PlayerManager.GetTotalDollarsSpent ();
			if (!shouldShow && totalSpent < DefManager.globalPlayerDataFile.adInterNotShowCost) {
				shouldShow = true;
			}
			return shouldShow;
		}

		
		// Show video if possible or do nothing
		public static void ShowRewardedVideo (Action<bool> rewardCallback, AdNetworkType? AdNetwork = null) 
		{
			// Can't show a rewarded video at this time.
			if (!CanShowAd())
            {
                Debug.Log($"[AdManager] CantShowRewardedVideo: !showingAd:{!showingAd} && !showingInterstitial:{!showingInterstitial} && currentRewardCallback == null:{currentRewardCallback == null} &&");
                return;
            }

            //Memory cleanup before showing ad
            Game.MemoryCleanup();

			// A network passed by the caller skips the readiness scan. The Chartboost and AdMob
			// branches below then handle an unloaded ad themselves: they clear state, pass false
			// and start a new load.
			if (!AdNetwork.HasValue)
				AdNetwork = GetRewardedVideoAdNetwork ();

			// No listed network has a loaded video. AdWatchFail passes false to the caller's
			// callback and shows the error dialog.
			if (!AdNetwork.HasValue) 
			{
                Debug.Log ("[AdManager] ShowVideo: Couldn't find any ad network with a 'ready' rewarded video");
                AdWatchFail();
                return;
			}

			// Set before the network call so CanShowAd refuses any new request until a network
			// callback clears it.
			showingAd = true; // prevents us from showing multiple ads
			currentRewardCallback = rewardCallback;

			switch (AdNetwork) 
			{
				// Unity Ads
				case AdNetworkType.Unity:
                    // The Unity result maps Finished to true and Skipped to false. Failed goes to
                    // AdWatchFail, which also shows an error dialog. showingAd is cleared after
                    // every result.
                    Advertisement.Show(RewardedPlacementId, new ShowOptions {
						resultCallback = (ShowResult Result) => 
						{
							switch(Result)
							{
								case ShowResult.Finished:
									Debug.Log ("[AdManager] ShowVideo: Unity Ads Finished");
									if (currentRewardCallback != null) {
										Debug.Log ("[AdManager] ShowVideo: Unity Ads Invoking callback");
										currentRewardCallback (true);
										currentRewardCallback = null;
									}
									break;
								case ShowResult.Failed:
									Debug.Log ("[AdManager] ShowVideo: Unity Ads Failed");
                                    AdWatchFail();
                                    break;
								case ShowResult.Skipped:
									currentRewardCallback?.Invoke(false);
									currentRewardCallback = null;
                                    Debug.Log ("[AdManager] ShowVideo: Unity Ads Skipped");
									break;
							}
							showingAd = false;
						}
					});
					break;
				
				// Chartboost
				case AdNetworkType.Chartboost:
                    Debug.Log ("[AdManager] ShowVideo: Playing Chartboost Ad");
					// The show call returns at once. The reward arrives later through
					// didCompleteRewardedVideo, handled by CBHandleVideoWatch.
					if (Chartboost.hasRewardedVideo (CBLocation.GameScreen)) {
						Chartboost.showRewardedVideo (CBLocation.GameScreen);
					} 
					else 
					{
						showingAd = false;
						currentRewardCallback?.Invoke(false);
						currentRewardCallback = null;
						Chartboost.cacheRewardedVideo (CBLocation.GameScreen);
					}
					break;

				// AdMob
				case AdNetworkType.AdMob:
					// The reward arrives through OnAdRewarded. When the ad closes, RVAdMobClosed
					// clears showingAd and loads the next video.
					if (adMobRewardedVideo != null && adMobRewardedVideo.IsLoaded()) {
						adMobRewardedVideo.Show ();
					}
					else
					{
						showingAd = false;
						AdMobLoadRewardedVideo ();
						currentRewardCallback?.Invoke(false);
						currentRewardCallback = null;
					}
					break;
			}
		}
        //Show interstitial ad
        public static void ShowInterstitial (AdNetworkType? AdNetwork = null)
		{
			// Both the general busy gate and the spend rule must pass. A refusal only logs, with
			// no dialog and no state change.
			if (!CanShowAd () || !CanShowInterstitial ()) 
			{
				Debug.Log ($"[AdManager] CantShowInterstitial: !showingAd:{!showingAd} && !showingInterstitial:{!showingInterstitial} && currentRewardCallback == null:{currentRewardCallback == null} &&totalDollarsSpent < globalPlayerDataFile.adInterNotShowCost{PlayerManager.GetTotalDollarsSpent () < DefManager.globalPlayerDataFile.adInterNotShowCost}");
				return;
			}

            //Memory cleanup before showing ad
            Game.MemoryCleanup();

            if (!AdNetwork.HasValue)
				AdNetwork = GetInterstitialAdNetwork();

			// If no network has a loaded interstitial, nothing happens: no flag is set and no
			// dialog is shown, unlike the rewarded path.
			if (AdNetwork.HasValue) 
			{
				showingInterstitial = true; // prevents us from showing multiple ads
				currentRewardCallback = null;

				switch (AdNetwork) 
				{
					// Unity Ads
					case AdNetworkType.Unity:
						// showingInterstitial is cleared on any final Unity result, whether the ad
						// finished, failed or was skipped.
						Advertisement.Show(InterstitialPlacementId, new ShowOptions {
							resultCallback = (ShowResult Result) => 
							{
								switch (Result) 
								{
									default:
										break;

									case ShowResult.Finished:
									case ShowResult.Failed:
									case ShowResult.Skipped:
										Debug.Log ($"[AdManager] ShowInterstitial: Unity Ads Result: { Result.ToString()}");
										showingInterstitial =false;
										break;
								}

							}
						});
						break;

					// Chartboost
					case AdNetworkType.Chartboost:
						if (Chartboost.hasInterstitial (CBLocation.GameScreen)) {
                            Debug.Log("[AdManager] Chartboost ShowInterstitial: Playing Chartboost Interstitial");
							Chartboost.showInterstitial (CBLocation.GameScreen);
						} 
						else 
						{
                            Debug.Log("[AdManager] Chartboost ShowInterstitial: None Available.. ReCaching");
							// The flag is reset here so a later request isn't blocked while
							// Chartboost loads a new interstitial.
							Chartboost.cacheInterstitial (CBLocation.GameScreen);
							showingInterstitial = false;
						}
						break;

					// AdMob
					case AdNetworkType.AdMob:
						// When the ad closes, InterAdMobClosed leads to FinishedInterstitial,
						// which clears the flag and recaches.
						if (adMobInterstitialAd != null && adMobInterstitialAd.IsLoaded()) 
						{
							adMobInterstitialAd.Show ();
							Debug.Log ("[AdManager] ==> AdMob: ShowInterstitial: Playing AdMob Interstitial");
						}
						else
						{
							showingInterstitial = false;
							// Rebuilds the AdMob interstitial and also asks Chartboost to cache
							// one if it has none.
							CacheInterstitials ();
							Debug.Log ("[AdManager] ==> AdMob: ShowInterstitial: None Available.. ReCaching");
						}
						break;
				}
			}
		}

        /// <summary>
        /// Shows the Unity promo placement without checking CanShowAd or the showing flags. A
        /// Finished or Skipped result marks the promo as shown in local data and saves it to disk;
        /// Failed leaves the flag unset.
        /// </summary>
        public static void ShowUnityIAPPromo()
        {
            var OBJ = Advertisement.GetPlacementState(IAPPromoPlacementId);
            bool isReady = Advertisement.IsReady(IAPPromoPlacementId);
            var op = new ShowOptions();
            op.resultCallback = (ShowResult result) => {
                    Debug.Log("[AdManager] ShowUnityIAPPromo: ShowResults: " + result.ToString());
                    switch (result) {
                        case ShowResult.Failed:
                            break;

                        case ShowResult.Finished:
                        case ShowResult.Skipped:
                            Game.localDataInstance.shownIAPPromo = true;
                            Game.SaveLocalDataToDisk();
                            break;
                    }
                };
                Advertisement.Show(IAPPromoPlacementId, op);
        }


        /// <summary>
        /// Chartboost is asked to cache only when it has no interstitial. The AdMob interstitial,
        /// however, is destroyed and rebuilt on every call, so calling this while one is loaded
        /// throws it away and starts a fresh load.
        /// </summary>
        public static void CacheInterstitials() 
		{
			// Pre-load chartboost
			if (!Chartboost.hasInterstitial (CBLocation.GameScreen)) {
				Chartboost.cacheInterstitial (CBLocation.GameScreen);
			}
			// cache admob
			if (adMobInterstitialAd != null)
			{
				adMobInterstitialAd.Destroy ();
			}
			// Handlers are attached to each new instance; only OnAdClosed does any work.
			adMobInterstitialAd = new InterstitialAd (adMobInterAdId); 
			adMobInterstitialAd.OnAdClosed += InterAdMobClosed;
			adMobInterstitialAd.OnAdFailedToLoad += InterAdMobOnFailedToLoad;
			adMobInterstitialAd.OnAdLeavingApplication += InterAdMobOnLeavingApplication;
			adMobInterstitialAd.OnAdLoaded += InterAdMobOnLoaded;
			adMobInterstitialAd.OnAdOpening += InterAdMobOnOpening;

			AdRequest request = new AdRequest.Builder ().Build ();
			adMobInterstitialAd.LoadAd (request); 
		}

		/// <summary>
		/// Shared failure end for rewarded videos. It clears the busy state, tells the caller no
		/// reward was earned, then shows a localized error dialog.
		/// </summary>
		public static void AdWatchFail () 
		{
			showingAd = false;
			currentRewardCallback?.Invoke(false);
			currentRewardCallback = null;
			UI.ShowConfirmation(new OkRequest () {
				title = LocalizationManager.GetText("ui_ads_error_title"),
				body = LocalizationManager.GetText("ui_ads_error_body")
			});
		}

		/// <summary>
		/// Returns true when any listed network has a rewarded video loaded. It does not consult
		/// CanShowAd, so it can return true while another ad is showing.
		/// </summary>
		public static bool IsVideoReady()
		{
			bool IsReady = false;
			var AdNetwork = GetRewardedVideoAdNetwork();
			if (AdNetwork.HasValue)
			{
				IsReady = IsRewardedVideoReady(AdNetwork.Value);
			}

			return IsReady;
		}

		/// <summary>
		/// Per-network interstitial readiness. A network not covered by the switch reports false.
		/// </summary>
		static bool IsInterstitialReady(AdNetworkType Network)
		{
			bool IsReady = false;
			switch (Network) 
			{
				case AdNetworkType.Unity:
					var state = Advertisement.GetPlacementState(InterstitialPlacementId);
					IsReady = Advertisement.IsReady(InterstitialPlacementId);
					break;

				case AdNetworkType.Chartboost:
					IsReady = Chartboost.hasInterstitial (CBLocation.GameScreen);
					break;  

				case AdNetworkType.AdMob:
					IsReady = adMobInterstitialAd != null && adMobInterstitialAd.IsLoaded();
					break;
			}

			return IsReady;
		}

		/// <summary>
		/// Per-network rewarded readiness. For AdMob it needs both the singleton and a loaded ad.
		/// </summary>
		static bool IsRewardedVideoReady(AdNetworkType Network)
		{
			bool IsReady = false;
			switch (Network) 
			{
				case AdNetworkType.Unity:
					var state = Advertisement.GetPlacementState(RewardedPlacementId);
					IsReady = Advertisement.IsReady(RewardedPlacementId);
					break;

				case AdNetworkType.Chartboost:
					IsReady = Chartboost.hasRewardedVideo (CBLocation.GameScreen);
					break;  

				case AdNetworkType.AdMob:
					IsReady = adMobRewardedVideo != null && adMobRewardedVideo.IsLoaded();
					break;
			}

			return IsReady;
		}

		/// <summary>
		/// Scans AdNetworks in list order and returns the first network that is ready. For example,
		/// [Chartboost, Unity] with only Unity loaded returns Unity. It returns null if the list is
		/// null or nothing is loaded.
		/// </summary>
		static AdNetworkType? GetRewardedVideoAdNetwork()
		{
			AdNetworkType? AvailableNetwork = null;

			if (Game.SanityCheck (AdNetworks != null)) 
			{
				for (int n = 0; n < AdNetworks.Count; n++) 
				{
					var NetworkToTest = AdNetworks [n];
					if (IsRewardedVideoReady (NetworkToTest)) 
					{
						AvailableNetwork = NetworkToTest;
						break;
					}
				}
			}

			return AvailableNetwork;
		}

		/// <summary>
		/// Same first-ready scan as the rewarded lookup, using interstitial readiness instead.
		/// </summary>
		static AdNetworkType? GetInterstitialAdNetwork()
		{
			AdNetworkType? AvailableNetwork = null;

			if (Game.SanityCheck (AdNetworks != null)) 
			{
				for (int n = 0; n < AdNetworks.Count; n++) 
				{
					var NetworkToTest = AdNetworks [n];
					if (IsInterstitialReady (NetworkToTest)) 
					{
						AvailableNetwork = NetworkToTest;
						break;
					}
				}
			}

			return AvailableNetwork;
		}

	 //
	 //Chartboost callable functions
	 //

		static void FinishedInterstitial (string finishedFrom) 
		{
			// Clears the interstitial flag, then immediately starts loading the next interstitials
			// on Chartboost and AdMob.
			showingInterstitial = false; // resume game
			CacheInterstitials();
		}

		/// <summary>
		/// Any completed Chartboost video passes true, whatever Reward holds. The next video is
		/// then cached at the same location.
		/// </summary>
		static void CBHandleVideoWatch (CBLocation Location, int Reward) 
		{
			Debug.Log($"[Chartboost] - CBHandleVideoWatch: Location {Location}, Reward: {Reward}");

			// completed video, so give the reward
			if (currentRewardCallback != null) 
			{
				Debug.Log($"[Chartboost] - [AdManager] CBHandleVideoWatch: Invoking reward callback");
				currentRewardCallback (true);
				currentRewardCallback = null;
			}

			showingAd = false;
			currentRewardCallback = null;
			Chartboost.cacheRewardedVideo (Location);
		}

		static void CBVideoFailReload (CBLocation location, CBImpressionError error) 
		{
			// The busy state is cleared, but the pending callback is discarded without being
			// invoked, so the caller receives no result.
			Debug.Log($"[Chartboost] - CBVideoFailReload: {location}, error: {error}, clearing callback and showingAd");

			showingAd = false;
			currentRewardCallback = null;
		}

	//
	//AdMob callable functions
	//
		static void InitializeAdMob() 
		{
			// Ids are assigned before MobileAds.Initialize and the first rewarded load, since both
			// read them.
			adMobAppId = "YOUR_ADMOB_APP_ID";
			adMobInterAdId = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";
			adMobRVAdId = "YOUR_ADMOB_REWARDED_AD_UNIT_ID";

			MobileAds.Initialize (adMobAppId);

			// Handlers are subscribed on the shared singleton instance. The reward is granted only
			// through OnAdRewarded.
			adMobRewardedVideo = RewardBasedVideoAd.Instance;
			if (adMobRewardedVideo != null) {
				// Rewarded video ad events
				adMobRewardedVideo.OnAdClosed += RVAdMobClosed;
				adMobRewardedVideo.OnAdFailedToLoad += RVAdMobOnFailedToLoad;
				adMobRewardedVideo.OnAdLoaded += RVAdMobOnLoaded;
				adMobRewardedVideo.OnAdLeavingApplication += RVAdMobOnLeavingApplication;
				adMobRewardedVideo.OnAdOpening += RVAdMobOnOpening;
				adMobRewardedVideo.OnAdStarted += RVAdMobOnStarted;
				adMobRewardedVideo.OnAdRewarded += RVAdMobOnRewarded;
			}

			// Starts the first rewarded load so a video can be ready before the first request.
			AdMobLoadRewardedVideo ();
		}

		static void AdMobLoadRewardedVideo()
		{
			// Does nothing if the singleton is missing, which leaves AdMob rewarded videos never
			// ready.
			if (adMobRewardedVideo != null) {
				AdRequest request = new AdRequest.Builder ().Build ();
				adMobRewardedVideo.LoadAd (request, adMobRVAdId);
			}
		}

		/// <summary>
		/// Closing an AdMob interstitial follows the same path as the Chartboost end events.
		/// </summary>
		static void InterAdMobClosed (object sender, EventArgs e) 
		{ 
			// place to reload ads
			FinishedInterstitial ("InterAdMobClosed");
		}

		/// <summary>
		/// AdMob interstitial load failures start no retry here; a new load happens on the next
		/// CacheInterstitials call.
		/// </summary>
		static void InterAdMobOnFailedToLoad (object sender, AdFailedToLoadEventArgs e) { }

		static void InterAdMobOnLeavingApplication (object sender, EventArgs e) {  }

		static void InterAdMobOnLoaded (object sender, EventArgs e) { }

		static void InterAdMobOnOpening (object sender, EventArgs e) {  }

		/// <summary>
		/// Clears showingAd and requests the next video. The reward callback is cleared only by
		/// RVAdMobOnRewarded or a later failure path.
		/// </summary>
		static void RVAdMobClosed (object sender, EventArgs e) 
		{ 
			showingAd = false; // resume game
			AdMobLoadRewardedVideo();
		}

		static void RVAdMobOnFailedToLoad (object sender, AdFailedToLoadEventArgs e) {  }

		static void RVAdMobOnLeavingApplication (object sender, EventArgs e) {  }

		static void RVAdMobOnLoaded (object sender, EventArgs e) {  }

		static void RVAdMobOnOpening (object sender, EventArgs e) {   }

		static void RVAdMobOnStarted (object sender, EventArgs e) {  }

		/// <summary>
		/// Any reward event passes true to the callback, regardless of reward type or amount.
		/// </summary>
		static void RVAdMobOnRewarded (object sender, Reward reward) 
		{
			string type = reward.Type;
			double amount = reward.Amount;

			if (currentRewardCallback != null) 
				currentRewardCallback (true);
			showingAd = false; // resume game
			currentRewardCallback = null;
		}
	}
}
