using System;
using System.Collections.Generic;

namespace CALNEVEL
{
    [Serializable]
    public class ItemDef
    {
        public int id;
        public bool disabled;

        public ItemType type;
        public ItemSubtype subtype;
        public Rarity rarity;
        public ItemSharedCooldownType sharedCooldownType;

        public int cost;
        public CurrencyType currencyType = CurrencyType.Gold;
        public int maxQuantity;
        public int useRequiredLevel;
        public bool showInInventory = true;
        public float cooldownSeconds;

        public List<DelayedSoundFX> useSounds;
        public SoundSequenceType soundSequence;

        public float value1;
        public float value2;
        public float value3;

        public string LocalizedName { get { return LocalizationManager.GetText("item_name_" + id); } }
        public string IconSpriteName { get { return "item_icon_" + id; } }
        public string FrameSpriteName { get { return rarity.GetRarityFrameName(); } }
    }
}
