/*
 * Wraps Unity IAP and Unity's Social API behind static members, so the rest of the game can buy
 * products and report scores without holding a store reference. Init stores the caller's purchase
 * and initialization callbacks, creates the single listener instance, registers catalog and
 * DefManager products as consumables, and starts UnityPurchasing. The store then calls
 * OnInitialized or OnInitializeFailed on that instance. On success, StoreController and
 * ExtensionProvider are set, and BuyProduct, GetProduct and RestoreProducts depend on them.
 * Completed purchases come back through ProcessPurchase, which validates the receipt before
 * calling PurchaseSucceededCallback, while the social helpers read the local user lazily and cache
 * its id and name.
 */
using System;
using System.Collections.Generic;
using GooglePlayGames;
using CALNEVEL;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.SocialPlatforms;

namespace CALNEVEL
{
	/// <summary>
	/// Implements IStoreListener so UnityPurchasing can call back into it; Init passes the static
	/// instance as the listener.
	/// </summary>
	public class UnityServices : IStoreListener
	{
        public delegate void PurchaseFailedEvent(Product product, PurchaseFailureReason failureReason);

        public delegate void PurchaseSucceededEvent(PurchaseEventArgs args);

        public delegate void InitializationFailedEvent(InitializationFailureReason error);

        /// <summary>
        /// Assigned only in OnInitialized, so it stays null until store initialization succeeds;
        /// IsInitialized checks it together with ExtensionProvider.
        /// </summary>
        public static IStoreController StoreController;

        public static IExtensionProvider ExtensionProvider;

        private const string LeaderboardIdEndless_IOS = "dq_leaderboard";

        private const string LeaderboardIdHeroMode_IOS = "dq_leaderboard_hero";

        public static PurchaseSucceededEvent PurchaseSucceededCallback;

        public static PurchaseFailedEvent PurchaseFailedCallback;

        public static InitializationFailedEvent InitializationFailedCallback;

        /// <summary>
        /// Invoked once and then cleared in OnInitialized, so each Init call fires its completion
        /// callback at most once.
        /// </summary>
        private static Action _initializeCompleteCallback;

        private static Action<InitializationFailureReason> _initializeErrorCallback;

		/// <summary>
		/// True only when the initialized store reported at least one product; OnInitializeFailed
		/// resets it to false.
		/// </summary>
		public static bool HasProducts;

		private static bool CanPurchaseInternal;

		private static string PlayerSocialId;

		private static string PlayerUserName;

		public static bool CanPurchase()
		{
			return CanPurchaseInternal;
		}

		/// <summary>
		/// Reads Social.localUser only while the cached name is empty, filling both the name and id
		/// caches. "NA" is returned but never cached, so a later read after login queries the user
		/// again.
		/// </summary>
		public static string SocialUserName
		{
			get {
				if (string.IsNullOrEmpty(PlayerUserName))
				{
					ILocalUser player = Social.localUser;
					if (player != null)
					{
						try
						{
							PlayerSocialId = player.id;
							PlayerUserName = player.userName;
						}
						catch (Exception e)
						{
							Debug.Log("[Services] Failed to fetch user id. Message: " + e.Message);
						}
					}
				}

				if (string.IsNullOrEmpty(PlayerUserName))
				{
					Debug.Log("[Services] Player has no UserName. Could be not logged in yet or there's a bug somewhere");
					return "NA";
				}

				return PlayerUserName;
			}
			// Overrides the cache; assigning null or empty makes the next read query
			// Social.localUser again.
			set {
				PlayerUserName = value;
			}
		}

		/// <summary>
		/// Same lazy pattern as SocialUserName; a fetch through either property fills both cached
		/// values.
		/// </summary>
		public static string SocialId
		{
			get {
				if (string.IsNullOrEmpty(PlayerSocialId))
				{
					ILocalUser player = Social.localUser;
					if (player != null)
					{
						try
						{
							PlayerSocialId = player.id;
							PlayerUserName = player.userName;
						}
						catch (Exception e)
						{
							Debug.Log("[Services] Failed to fetch user id. Message: " + e.Message);
						}
					}
				}

				if (string.IsNullOrEmpty(PlayerSocialId))
				{
					Debug.Log("[Services] Player has no Id. Could be not logged in yet or there's a bug somewhere");
					return "NA";
				}

				return PlayerSocialId;
			}
			set {
				PlayerSocialId = value;
			}
		}

		/// <summary>
		/// StoreController must already be set by OnInitialized. For an id the store does not know,
		/// the result keeps the requested id and the fixed price string "$9.99".
		/// </summary>
		public static GameProduct GetProduct(string productId)
		{
			Product item = StoreController.products.WithID(productId);
			bool isFound = (item != null);

			GameProduct gp = new GameProduct
			{
				id = (isFound) ? item.definition.id : productId,
				localizedPrice = (isFound) ? item.metadata.localizedPriceString : "$9.99"
			};

			return gp;
		}

		public static void ShowLeaderboard(string specificLeaderboardId)
		{
			// Apple platforms fall through without showing anything, and platforms not listed also
			// do nothing.
			switch (Application.platform)
			{
				case RuntimePlatform.IPhonePlayer:
				case RuntimePlatform.OSXEditor:
					break;
				case RuntimePlatform.WindowsEditor:
				case RuntimePlatform.Android:
					PlayGamesPlatform.Instance.ShowLeaderboardUI(specificLeaderboardId);
					break;
			}
		}

		public static void ShowAchievementsUI()
		{
			Social.ShowAchievementsUI();
		}

		public static string GetLeaderboardIdEndless()
		{
			return string.Empty;
		}

		/// <summary>
		/// Platforms not listed get the Android value after a log line; for example, WindowsPlayer
		/// returns androidValue.
		/// </summary>
		public static string GetPlatformDependentValue(string iosValue, string androidValue)
		{
			switch (Application.platform)
			{
				case RuntimePlatform.IPhonePlayer:
				case RuntimePlatform.OSXEditor:
					return iosValue;
				case RuntimePlatform.WindowsEditor:
				case RuntimePlatform.Android:
					return androidValue;
				default:
					Debug.Log("[Services]: Unsupported platform: " + Application.platform);
					return androidValue;
			}
		}

		public static bool IsAuthenticated()
		{
			ILocalUser user = Social.localUser;
			return user != null && user.authenticated;
		}

		/// <summary>
		/// Each call replaces the stored callbacks but reuses an existing instance. Initialization
		/// is asynchronous, and its outcome arrives through OnInitialized or OnInitializeFailed.
		/// </summary>
		public static void Init(PurchaseSucceededEvent purchaseSucceeded, PurchaseFailedEvent purchaseFailed, Action initializeCompleteCallback, Action<InitializationFailureReason> initializeErrorCallback)
		{
			PurchaseSucceededCallback = purchaseSucceeded;
			PurchaseFailedCallback = purchaseFailed;

			_initializeCompleteCallback = initializeCompleteCallback;
			_initializeErrorCallback = initializeErrorCallback;

			if (instance == null)
			{
				instance = new UnityServices();
			}

			if (Application.platform == RuntimePlatform.Android)
			{
				TinyGPS.Initialize();
			}

			StandardPurchasingModule module = StandardPurchasingModule.Instance();
			ConfigurationBuilder builder = ConfigurationBuilder.Instance(module, new IPurchasingModule[0]);

			ProductCatalog catalog = ProductCatalog.LoadDefaultCatalog();
			// Products from the default catalog are added first, then every gem, gold and shop
			// bundle from DefManager is registered as a consumable.
			IAPConfigurationHelper.PopulateConfigurationBuilder(ref builder, catalog);

			List<IAPShopGemBundleDef> gemBundles = DefManager.GetEnabledIAPShopGemBundles();
			for (int i = 0; i < gemBundles.Count; i++)
			{
				IAPShopGemBundleDef gemBundle = gemBundles[i];
				builder.AddProduct(gemBundle.identifier, ProductType.Consumable);
			}

			List<IAPShopGoldItemDef> goldBundles = DefManager.GetEnabledIAPShopGoldBundles();
			for (int i = 0; i < goldBundles.Count; i++)
			{
				IAPShopGoldItemDef goldBundle = goldBundles[i];
				builder.AddProduct(goldBundle.identifier, ProductType.Consumable);
			}

			List<IAPShopBundleDef> bundles = DefManager.GetIAPShopBundles();
			for (int i = 0; i < bundles.Count; i++)
			{
				IAPShopBundleDef bundle = bundles[i];
				builder.AddProduct(bundle.identifier, ProductType.Consumable);
			}

			// Starts the asynchronous store setup, with the shared instance receiving the
			// IStoreListener callbacks.
			UnityPurchasing.Initialize(instance, builder);
		}

		public static void LoadAchievements()
		{
			// Results are only logged; nothing is stored.
			Social.LoadAchievements(delegate(IAchievement[] achievements)
			{
				if (achievements.Length == 0)
				{
					Debug.Log("[Services] Error: no achievements found");
				}
				else
				{
					Debug.Log("[Services] Got " + achievements.Length + " achievements");

					IAchievement[] array = achievements;
					foreach (IAchievement achievement in array)
					{
						Debug.Log("id=" + achievement.id + " complete=" + achievement.percentCompleted);
					}
				}
			});
		}

		public static bool IsInitialized()
		{
			return StoreController != null && ExtensionProvider != null;
		}

		/// <summary>
		/// Does nothing beyond logging when purchasing is not initialized or the product is
		/// unavailable. On the success path the shop's waiting container is shown before the
		/// purchase starts, and the outcome later reaches ProcessPurchase or OnPurchaseFailed.
		/// </summary>
		public static void BuyProduct(string productId)
		{
			try
			{
				if (!IsInitialized())
				{
					Debug.Log("[Services] BuyProduct Failed. Purchasing not initialized.");
				}
				else
				{
					Product product = StoreController.products.WithID(productId);
					if (product != null && product.availableToPurchase)
					{
						Debug.Log("[Services] Purchasing product (asychronously): '" + product.definition.id + "'");
						InnerScreenShop.instance.ShowWaitingContainer(true);
						StoreController.InitiatePurchase(product);
					}
					else
					{
						Debug.Log("[Services] BuyProduct: Failed purchasing. Product is either not found or not available for purchase: ID: " + productId);
					}
				}
			}
			catch (Exception e)
			{
				Debug.Log("[Services] Exception during purchase. " + e);
			}
		}

		public static void SubmitAchievement(float progress, string specificAchievementId, bool isCompleteNotification)
		{
			// Reporting is skipped in the editor, so no callback or log happens there.
			if (Application.isEditor)
			{
				return;
			}

			Social.ReportProgress(specificAchievementId, progress, delegate(bool success)
			{
				if (success)
				{
					Debug.Log("[Services] Reported achievement progress successfully.");
				}
				else
				{
					Debug.Log("[Services] Failed to report progress.");
				}
			});
		}

		public static void SubmitScore(int score, string specificLeaderboardId)
		{
			if (Application.isEditor)
			{
				return;
			}

			Social.ReportScore(score, specificLeaderboardId, delegate(bool success)
			{
				if (success)
				{
					Debug.Log("[Services] Reported score successfully.");
				}
				else
				{
					Debug.Log("[Services] Failed to report score.");
				}
			});
		}

		public static void RestoreProducts()
		{
			if (IsInitialized())
			{
				// Restore runs only on IPhonePlayer and OSXPlayer; restored purchases are
				// delivered through ProcessPurchase, and the callback here only logs.
				if (Application.platform == RuntimePlatform.IPhonePlayer ||
					Application.platform == RuntimePlatform.OSXPlayer)
				{
					Debug.Log("[Services] RestorePurchases started ...");

					// Only supported on Apple platforms
					IAppleExtensions apple = ExtensionProvider.GetExtension<IAppleExtensions>();

					apple.RestoreTransactions((result) =>
					{
						Debug.Log("[Services] RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
					});
				}
				else
				{
					Debug.Log("[Services] RestorePurchases is not supported on this platform: " + Application.platform);
				}
			}
			else
			{
				Debug.Log("[Services] RestorePurchases Failed. Purchasing is not initialized.");
			}
		}

		public static UnityServices instance;

		#region IStoreListener functions ################################

		/// <summary>
		/// Stores the controller and extensions that the static purchase methods need, then fires
		/// the one-shot completion callback.
		/// </summary>
		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			Debug.Log("[Services] Purchasing has been initialized successfully");
			StoreController = controller;
			ExtensionProvider = extensions;
			CanPurchaseInternal = true;
			HasProducts = controller.products.all.Length > 0;

			// invoke the complete event (listens for when initialization happens)
			if (_initializeCompleteCallback != null)
			{
				_initializeCompleteCallback();
				_initializeCompleteCallback = null;
			}
		}

		/// <summary>
		/// Clears both purchase flags so CanPurchase reports false after a failed initialization.
		/// </summary>
		public void OnInitializeFailed(InitializationFailureReason error)
		{
			Debug.Log("[Services] Failed to initialize: " + error);
			HasProducts = false;
			CanPurchaseInternal = false;
			_initializeErrorCallback.SafeInvoke(error);
		}

		/// <summary>
		/// CrossPlatformValidator checks the receipt against the app identifier and throws
		/// IAPSecurityException when it does not validate, in which case the success callback is
		/// skipped. Complete is returned in both cases, so the store treats the transaction as
		/// finished.
		/// </summary>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
			try
			{
				var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
														   AppleTangle.Data(),
														   Application.identifier);
				// On Google Play, result will have a single product Id.
				// On Apple stores, receipts contain multiple products.
				var result = validator.Validate(args.purchasedProduct.receipt);

				// For informational purposes, we list the receipt(s)
				Debug.Log("[IAP] --> Reciept Is Valid.");
				foreach (IPurchaseReceipt productReceipt in result)
				{
					Debug.Log("[IAP] --> ProductId: " + productReceipt.productID);
				}
				PurchaseSucceededCallback(args);
			}
			catch (IAPSecurityException exception)
			{
				Debug.Log("[IAP] --> Error processing purchase: " + args.purchasedProduct + " Message: " + exception.Message);
			}

			return PurchaseProcessingResult.Complete;
		}

		/// <summary>
		/// Forwards the store's failure straight to the callback registered in Init.
		/// </summary>
		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			PurchaseFailedCallback(product, failureReason);
		}

        #endregion
    }
}
