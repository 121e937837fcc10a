/*
 * Defines blessing configuration, a player's active blessing state, and the messages for
 * activating a blessing. BlessingInst finds its def through DefManager on first use and caches it.
 * It then applies that def's attribute changes to an Attributes object as raw or final bonuses.
 * Through IActiveEffect it also supplies the name, description, icon and time left. Both expiry
 * and the free-use cooldown are compared with ServerManager.CurrentUnixTime, in Unix seconds.
 */
namespace CALNEVEL
{
    [System.Serializable]
    public class BlessingDataFile : BaseDataFile
    {
        public BlessingDef[] blessings;

        public override void ProcessDataForDefEditor()
        {
            // Sorts ascending by id. The comparator subtracts ids, so a negative result means a
            // sorts first.
            System.Array.Sort(blessings, (BlessingDef a, BlessingDef b) => { return a.id - b.id; });
        }
    }

    [System.Serializable]
    public class BlessingDef
    {
        public const int FISHING_ID = 6;
        public string name;
        public int id;
        public bool disabled;
        public int requiredLevel = -1;
        public AttributeChangeDef[] Attributes;
        public CurrencyType currencyType;
        public AnimPaletteType onPurchaseAnim;
        public int cost;
        public int durationMinutes;
        public bool allowFreeUse;
        public int freeUseIntervalHours;
        public const int XP_BONUS_ID = 0;

        public string LocalizedName
        {
            get
            {
                return LocalizationManager.GetText("blessing_name_" + id.ToString());
            }
        }

        public string LocalizedDesc
        {
            get
            {
                return LocalizationManager.GetText("blessing_desc_" + id.ToString());
            }
        }

        public string IconSpriteName
        {
            get
            {
                // The sprite name comes from the id alone and is not localized.
                return "blessing_icon_" + id.ToString();
            }
        }

        public AnimPaletteData GetPurchasePaletteAnim()
        {
            return Game.Def.animPaletteDefs.GetPaletteByType(onPurchaseAnim);
        }
    }

    [System.Serializable]
    public class BlessingInst : IActiveEffect
    {
        public int blessingDefId;
        public int expirationUnixTimestamp;
        public int freeUseExpireUnixTimestamp;
        private BlessingDef _blessingDef;

        /// <summary>
        /// Returns true only when the def exists and allows free use, and either no instance exists
        /// yet or its cooldown has passed. For example, an allowing def with a null blessing
        /// returns true.
        /// </summary>
        public static bool HasFreeUse(BlessingInst blessing, BlessingDef def) 
        {
            bool defCheck = def != null && def.allowFreeUse;
            bool hasFreeUse = blessing == null || blessing.FreeUseTimeCheck;
            bool retVal = false;
            if(defCheck)
            {
                retVal = hasFreeUse;
            }
            return retVal;
        }

        /// <summary>
        /// Returns true when an instance exists, its def allows free use, and the free-use
        /// timestamp is still in the future, meaning a cooldown is counting down.
        /// </summary>
        public static bool IsFreeUseTicking(BlessingInst blessing)
        {
            bool defCheck = blessing != null && blessing.BlessingDef != null && blessing.BlessingDef.allowFreeUse;
            bool retVal = false;
            if (defCheck)
            {
                retVal = !blessing.FreeUseTimeCheck;
            }
            return retVal;
        }

        private bool FreeUseTimeCheck
        {
            get
            {
                // A timestamp equal to the current time already counts as available.
                bool hasFreeUse = ServerManager.CurrentUnixTime >= freeUseExpireUnixTimestamp;
                return hasFreeUse;
            }
        }

        public bool Expired
        {
            // The blessing counts as expired at the exact expiration second, not only after it.
            get { return expirationUnixTimestamp <= ServerManager.CurrentUnixTime; }
        }

        public BlessingDef BlessingDef
        {
            get {
                // If the lookup returns null, nothing is cached and the lookup is tried again on
                // the next access.
                if(_blessingDef == null)
                {
                    _blessingDef = DefManager.GetBlessingByDefId(blessingDefId);
                }
                return _blessingDef;
            }
        }

        public void ApplyBonus(Attributes attribs)
        {
            // Each attribute change in the def becomes one bonus. This needs a resolved def with a
            // non-null Attributes array.
            foreach (var attrib in BlessingDef.Attributes)
            {
                // The def's isRawBonus flag selects raw versus final bonus handling in Attributes.
                if (attrib.isRawBonus)
                {
                    attribs.AddRawBonus(new RawAttributeBonus(attrib, true));
                }
                else
                {
                    attribs.AddFinalBonus(new FinalAttributeBonus(attrib, true));
                }
            }
        }

        public UIAtlas GetActiveEffectUIAtlas()
        {
            return Game.Def.miscAtlas;
        }

        public string GetActiveEffectIconName()
        {
            return BlessingDef.IconSpriteName;
        }

        public string GetActiveEffectName()
        {
            return BlessingDef.LocalizedName;
        }

        public string GetActiveEffectDesc()
        {
            return BlessingDef.LocalizedDesc;
        }

        public string GetActiveEffectTimeLeft()
        {
            // Measures the time from now until expiration and formats it as hours, minutes and
            // seconds.
            System.TimeSpan span = ServerManager.GetTimeSpanUntil(expirationUnixTimestamp);
            return span.ToHMSTimeLeftString();
        }

        public bool IsActiveEffectExpired()
        {
            return Expired;
        }
    }

    //--- REQUESTS AND RESPONSES

    [System.Serializable]
    public class BlessingActivateRequest : AuthenticatedServerRequest
    {
        public int blessingId;
        public SalesDef salesDef;
        public bool freeUse; //to super ensure that this is for real
    }

    [System.Serializable]
    public class BlessingActivateResponse : BaseServerResponse
    {
        public bool success;
        public long gemBalance;
        public long goldBalance;
        public int blessingId;
        public BlessingInst[] activeBlessings;
    }
}
