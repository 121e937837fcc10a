using System;

namespace CALNEVEL
{
    [Serializable]
    public class StoreItemDef
    {
        public int id;
        public int itemDefId;

        public bool costsGems;
        public int goldCost;
        public int gemCost;

        public string GetItemName()
        {
            ItemDef itemDef = DefManager.GetItemDef(itemDefId);
            return itemDef != null ? itemDef.LocalizedName : string.Empty;
        }

        public bool CanPurchase()
        {
            ItemDef itemDef = DefManager.GetItemDef(itemDefId);
            if (itemDef == null)
            {
                return false;
            }
            ItemInst owned = PlayerManager.GetItemInstance(itemDefId);
            return owned == null || owned.count < itemDef.maxQuantity;
        }
    }
}
