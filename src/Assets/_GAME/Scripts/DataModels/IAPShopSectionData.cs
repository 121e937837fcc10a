/*
 * Defines the serializable request and reply used to refresh one shop section from the server,
 * plus the client model that a section component renders. The reply has a separate array for each
 * section kind, and its expireUnixTime is copied into IAPShopSectionData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CALNEVEL.Utils;

namespace CALNEVEL
{ 
    [Serializable]
    public class RefreshIAPShopSectionRequest : AuthenticatedServerRequest
    {
        public IAPShopSectionType sectionType;
    }

    [Serializable]
    public class RefreshIAPShopSectionResponse : BaseServerResponse
    {
        public bool success;
        public int expireUnixTime;
        public IAPShopSectionType sectionType;
        public IAPShopItemInst[] items;
        public IAPShopGearInst[] gear;
        public IAPShopChestInst[] chests;
        public IAPShopChestInst freeChest;
        public AdBonusData adsData;
    }

    public class IAPShopSectionData
    {
        public string titleToken;
        public IAPShopSectionType type;

        public string topMessageToken;

        public bool canRefresh = false;
        public bool isRefreshing;

        /// <summary>
        /// Tick shows a countdown to expireUnixTime only when canRefresh or canExpire is set, and
        /// an expireUnixTime of -1 makes HasFooter false.
        /// </summary>
        public bool canExpire;
        // We just use unix time here for server<->client compatibility
        public int expireUnixTime;

        /// <summary>
        /// SetSectionData checks shopItems first, so specialBundles is used only when shopItems is
        /// null.
        /// </summary>
        public List<IIAPShopItem> shopItems;
        public List<IAPShopBundleDef> specialBundles;
    }
}
