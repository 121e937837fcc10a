using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	[Serializable]
	public class LocalData
	{
		public List<long> notifications = new List<long>();
		public int lastMailCheckInUnixTimestamp;

		public List<TipState> playerTips = new List<TipState>(new TipState[(int)TipType.GearUpgradingLight + 1]);
		public List<long> seenNodeEventIds = new List<long>();
		public List<CutSceneId> seenCutScenes = new List<CutSceneId>();
		public List<long> seenDialogues = new List<long>();
		public List<int> seenNewsIds = new List<int>();

		public List<BundleVisibilityData> bundleVisibilities = new List<BundleVisibilityData>();
		public List<int> seenBundleIds = new List<int>();

		public bool shownIAPPromo;
		public bool closedNamePopup;
		public bool neverRateUs;
		public bool laterSet;
		public int rateUsLaterUnixTimestamp;

		public int LastMailCheckIn
		{
			get { return lastMailCheckInUnixTimestamp; }
		}

		public bool CheckForNotification(long id, NotificationType type)
		{
			return notifications.Contains(id * (long)NotificationType.Count + (long)type);
		}

		public void CheckedMail()
		{
			lastMailCheckInUnixTimestamp = ServerManager.CurrentUnixTime;
		}

		public bool HasCutSceneBeenSeen(CutSceneId cutSceneId)
		{
			return seenCutScenes.Contains(cutSceneId);
		}

		public void SetCutSceneSeen(CutSceneId cutSceneId)
		{
			if (!seenCutScenes.Contains(cutSceneId))
			{
				seenCutScenes.Add(cutSceneId);
			}
		}

		public bool HasDialogueBeenSeen(DialogueTreeId tree, int defId)
		{
			return seenDialogues.Contains((long)tree * Game.NOTIFICATION_CLASS_MODIFIER + defId);
		}

		public bool HasSeenNewsItem(int newsId)
		{
			return seenNewsIds.Contains(newsId);
		}

		public BundleVisibilityData GetVisibilityDataForBundleId(int bundleId)
		{
			for (int i = 0; i < bundleVisibilities.Count; ++i)
			{
				if (bundleVisibilities[i].bundleId == bundleId)
				{
					return bundleVisibilities[i];
				}
			}
			return null;
		}

		public bool HasNewBundle(out IAPShopBundleDef newBundle)
		{
			newBundle = null;
			List<IAPShopBundleDef> bundles = DefManager.GetIAPShopBundles();
			for (int i = 0; i < bundles.Count; ++i)
			{
				IAPShopBundleDef bundle = bundles[i];
				if (!bundle.disabled && !seenBundleIds.Contains(bundle.id) && bundle.CanShow())
				{
					newBundle = bundle;
					return true;
				}
			}
			return false;
		}

		public void ClearNewFlagsOnBundles()
		{
			List<IAPShopBundleDef> bundles = DefManager.GetIAPShopBundles();
			for (int i = 0; i < bundles.Count; ++i)
			{
				IAPShopBundleDef bundle = bundles[i];
				if (!seenBundleIds.Contains(bundle.id) && bundle.CanShow())
				{
					seenBundleIds.Add(bundle.id);
				}
			}
		}
	}
}
