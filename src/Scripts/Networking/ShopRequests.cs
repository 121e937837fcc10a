/*
 * Request and response shapes for the shop and reward server calls, laid out as pairs. Each
 * request extends AuthenticatedServerRequest and carries only the id or index of what the player
 * picked. Each response extends BaseServerResponse and reports a success flag, plus the rewards,
 * new balances or updated shop lists the client needs. Field names and types form the exchange
 * format with the server, so renaming or retyping a field changes what is exchanged.
 */
using System;

namespace CALNEVEL
{
   	// Response Action
    // =====================================
    [Serializable] public class PurchaseGoldItemRequest : AuthenticatedServerRequest
    {
        // Request: 
        public int goldItemId;
    }
    /// <summary>
    /// Carries the outcome of a gold item purchase and the reward data that comes with it.
    /// </summary>
    [Serializable] public class PurchaseGoldItemResponse : BaseServerResponse 
    {
        // Response: 
        public bool success;
        public RewardData rewardData;
    }
    // =====================================


    // Response Action
    // =====================================
    [Serializable] public class SocialMediaFollowRewardRequest : AuthenticatedServerRequest
    {
        // Request: 
        public SocialMediaPlatform socialMediaPlatform;
    }
    [Serializable] public class SocialMediaFollowRewardResponse : BaseServerResponse 
    {
        // Response: 
        public bool success;
        public RewardData rewardData;
        /// <summary>
        /// The platform is sent back with the response, so the client can tell which follow was
        /// rewarded.
        /// </summary>
        public SocialMediaPlatform socialMediaPlatform;
    }
    // =====================================


    // Response Action
    // =====================================
    [Serializable] public class AdWatchRewardRequest : AuthenticatedServerRequest
    {
        // Request: 
        public int adBonusId;
    }
    [Serializable] public class AdWatchRewardResponse : BaseServerResponse 
    {
        // Response: 
        public bool success;
        public RewardData rewardData;
        /// <summary>
        /// Sends the ad bonus state back together with the reward it granted.
        /// </summary>
        public AdBonusData adBonusData;
    }
    // =====================================


    // Response Action
    // =====================================
    [Serializable] public class PurchaseIAPShopItemRequest : AuthenticatedServerRequest
    {
        // Request: 
        public int itemIndex;
    }
    public class PurchaseIAPShopItemResponse : BaseServerResponse 
    {
        // Response: 
        public bool success;
        /// <summary>
        /// Along with the outcome, the shop can report that its list was regenerated, with a new
        /// expiry time and item list.
        /// </summary>
        public bool regenerated;
        public int expireUnixTimestamp;
        public IAPShopItemInst[] items;
        public RewardData rewardData;
    }
    // =====================================


    // Response Action
    // =====================================
    [Serializable] public class PurchaseIAPShopGearRequest : AuthenticatedServerRequest
    {
        // Request: 
        public int gearIndex;
    }
    [Serializable] public class PurchaseIAPShopGearResponse : BaseServerResponse 
    {
        // Response: 
        public bool success;
        public bool regenerated;
        public int expireUnixTimestamp;
        public IAPShopGearInst[] gear;
        /// <summary>
        /// Balances are sent as totals in long fields, not as amounts to add on the client.
        /// </summary>
        public long newGoldBalance;
        public long newGemBalance;
        public GearInstance newGear;
    }
    // =====================================


    // Response Action
    // =====================================
    [Serializable] public class PurchaseIAPShopChestRequest : AuthenticatedServerRequest
    {
        // Request: 
        public int chestIndex;
    }
    [Serializable] public class PurchaseIAPShopChestResponse : BaseServerResponse 
    {
        // Response: 
        public bool success;
        public bool regenerated;
        public int expireUnixTimestamp;
        public IAPShopChestInst[] chests;
        /// <summary>
        /// The free chest comes back in its own field, apart from the list of paid chests.
        /// </summary>
        public IAPShopChestInst freeChest;
        public long newGoldBalance;
        public long newGemBalance;
        public RewardData rewards;
    }
    // =====================================
}
