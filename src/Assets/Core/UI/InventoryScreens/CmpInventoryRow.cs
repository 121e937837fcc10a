/*
 * Builds and drives one row of an inventory screen. The row is a pooled UI object whose child
 * widgets are looked up by name into the fields below, and it owns a list of slot components.
 * Spawn resolves those references once per instance and then resets the row to its hidden default.
 * SetData records the row's type, position and purchase callback, moves the row to that sibling
 * position and refreshes it. Refresh depends on the active screen and shop mode, and Destroy
 * releases the owned slots before returning the row to the pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace CALNEVEL
{
    public class CmpInventoryRow : TinyCmp
    {
        private const string CMP_NAME = "CmpInventoryRow";
        /// <summary>
        /// Static, so one field is shared by every row and passed by reference to the prefab helper
        /// on each spawn.
        /// </summary>
        private static GameObject prefab;

        /// <summary>
        /// Set once the references below are resolved; it is not serialized, so a newly created
        /// instance starts with it false.
        /// </summary>
        [NonSerialized]
        public bool instafound;
        [NonSerialized]
        public BoxCollider2D UpgradeContainer_BoxCollider2D;
        [NonSerialized]
        public BoxCollider2D UpgradeButton_BoxCollider2D;
        [NonSerialized]
        public TinyButton UpgradeButton_TinyButton;
        [NonSerialized]
        public TinyLabel CountLabel_TinyLabel;
        [NonSerialized]
        public TinyLabel InventoryLabel_TinyLabel;
        [NonSerialized]
        public TinyLabel UpgradeButtonLabel_TinyLabel;
        [NonSerialized]
        public TinyLabel RequiresPreviousLabel_TinyLabel;
        [NonSerialized]
        public Transform CmpInventoryRow_T;
        [NonSerialized]
        public Transform Grid_T;
        [NonSerialized]
        public Transform WhiteFlash_T;
        [NonSerialized]
        public Transform UpgradeContainer_T;
        [NonSerialized]
        public Transform CountLabel_T;
        [NonSerialized]
        public Transform InventoryLabel_T;
        [NonSerialized]
        public Transform UpgradeButton_T;
        [NonSerialized]
        public Transform UpgradeButtonIcon_T;
        [NonSerialized]
        public Transform UpgradeButtonLabel_T;
        [NonSerialized]
        public Transform RequirePreviousContainer_T;
        [NonSerialized]
        public Transform RequiresPreviousLabel_T;
        [NonSerialized]
        public Transform LockIcon_T;
        [NonSerialized]
        public UIGrid Grid_UIGrid;
        [NonSerialized]
        public UILabel CountLabel_UILabel;
        [NonSerialized]
        public UILabel InventoryLabel_UILabel;
        [NonSerialized]
        public UILabel UpgradeButtonLabel_UILabel;
        [NonSerialized]
        public UILabel RequiresPreviousLabel_UILabel;
        [NonSerialized]
        public UISprite WhiteFlash_UISprite;
        [NonSerialized]
        public UISprite UpgradeContainer_UISprite;
        [NonSerialized]
        public UISprite UpgradeButton_UISprite;
        [NonSerialized]
        public UISprite UpgradeButtonIcon_UISprite;
        [NonSerialized]
        public UISprite RequirePreviousContainer_UISprite;
        [NonSerialized]
        public UISprite LockIcon_UISprite;

        /// <summary>
        /// These hold the last values given to SetData; rowIndex is also this row's sibling
        /// position and the value handed to purchaseCallback.
        /// </summary>
        public InvSlotsType inventoryType;
        public int rowIndex;
        public Action<int> purchaseCallback;

        /// <summary>
        /// Slots owned by this row; Destroy passes the whole list to the shared cleanup helper.
        /// </summary>
        public List<CmpInventorySlot> inventorySlots = new List<CmpInventorySlot>();

        private void Instafind()
        {
            Dictionary<string, Component> dic;
            // Collects this object's components into a name-keyed map. The indexer below throws
            // KeyNotFoundException for a missing name, and each as cast gives null where the
            // stored component is of another type.
            InstaFinderUtils.DicAll(gameObject, out dic);

            instafound = true;
            UpgradeContainer_BoxCollider2D = dic["UpgradeContainer_BoxCollider2D"] as BoxCollider2D;
            UpgradeButton_BoxCollider2D = dic["UpgradeButton_BoxCollider2D"] as BoxCollider2D;
            UpgradeButton_TinyButton = dic["UpgradeButton_TinyButton"] as TinyButton;
            CountLabel_TinyLabel = dic["CountLabel_TinyLabel"] as TinyLabel;
            InventoryLabel_TinyLabel = dic["InventoryLabel_TinyLabel"] as TinyLabel;
            UpgradeButtonLabel_TinyLabel = dic["UpgradeButtonLabel_TinyLabel"] as TinyLabel;
            RequiresPreviousLabel_TinyLabel = dic["RequiresPreviousLabel_TinyLabel"] as TinyLabel;
            CmpInventoryRow_T = dic["CmpInventoryRow_T"] as Transform;
            Grid_T = dic["Grid_T"] as Transform;
            WhiteFlash_T = dic["WhiteFlash_T"] as Transform;
            UpgradeContainer_T = dic["UpgradeContainer_T"] as Transform;
            CountLabel_T = dic["CountLabel_T"] as Transform;
            InventoryLabel_T = dic["InventoryLabel_T"] as Transform;
            UpgradeButton_T = dic["UpgradeButton_T"] as Transform;
            UpgradeButtonIcon_T = dic["UpgradeButtonIcon_T"] as Transform;
            UpgradeButtonLabel_T = dic["UpgradeButtonLabel_T"] as Transform;
            RequirePreviousContainer_T = dic["RequirePreviousContainer_T"] as Transform;
            RequiresPreviousLabel_T = dic["RequiresPreviousLabel_T"] as Transform;
            LockIcon_T = dic["LockIcon_T"] as Transform;
            Grid_UIGrid = dic["Grid_UIGrid"] as UIGrid;
            CountLabel_UILabel = dic["CountLabel_UILabel"] as UILabel;
            InventoryLabel_UILabel = dic["InventoryLabel_UILabel"] as UILabel;
            UpgradeButtonLabel_UILabel = dic["UpgradeButtonLabel_UILabel"] as UILabel;
            RequiresPreviousLabel_UILabel = dic["RequiresPreviousLabel_UILabel"] as UILabel;
            WhiteFlash_UISprite = dic["WhiteFlash_UISprite"] as UISprite;
            UpgradeContainer_UISprite = dic["UpgradeContainer_UISprite"] as UISprite;
            UpgradeButton_UISprite = dic["UpgradeButton_UISprite"] as UISprite;
            UpgradeButtonIcon_UISprite = dic["UpgradeButtonIcon_UISprite"] as UISprite;
            RequirePreviousContainer_UISprite = dic["RequirePreviousContainer_UISprite"] as UISprite;
            LockIcon_UISprite = dic["LockIcon_UISprite"] as UISprite;
        }

        public static CmpInventoryRow Spawn(Transform parent)
        {
            var cc = UIComponents.ObjFromPrefab<CmpInventoryRow>(ref prefab, CMP_NAME, parent) as CmpInventoryRow;
            // Lookup runs only for an instance that is not yet resolved, while Initialize runs on
            // every spawn so a reused row also starts with its containers and flash hidden.
            if (!cc.instafound)
            {
                cc.Instafind();
            }
            cc.Initialize();

            return cc;
        }

        private void Initialize()
        {
            RequirePreviousContainer_T.gameObject.SetActive(false);
            UpgradeContainer_T.gameObject.SetActive(false);
            WhiteFlash_T.gameObject.SetActive(false);
        }

        public override void Destroy()
        {
            // Base cleanup runs first, then the owned slots are released, and only then is the row
            // returned to the pool under the same name used to spawn it.
            base.Destroy();

            UIComponents.CleanupTinyCmpList(inventorySlots);
            ObjectPooling.Despawn(this, CMP_NAME);
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        public void SetData(InvSlotsType inventoryType, int rowIndex, Action<int> purchaseCallback)
        {
            this.inventoryType = inventoryType;
            this.rowIndex = rowIndex;
            this.purchaseCallback = purchaseCallback;
            // Places the row among its siblings by index, e.g. rowIndex 2 becomes the third child,
            // so rows show in index order whatever order SetData is called in.
            transform.SetSiblingIndex(rowIndex);

            Refresh();
        }

        private void PurchaseClicked()
        {
            // Passes this row's index so one callback can serve every row; with no callback set,
            // the click does nothing.
            if (purchaseCallback != null)
            {
                purchaseCallback(rowIndex);
            }
        }

        public void Refresh()
        {
            // The flash is cleared on every refresh, whichever branch follows.
            WhiteFlash_T.gameObject.SetActive(false);
            // True only when the active screen is the shop screen and that screen is in Shop mode;
            // then both containers are hidden and nothing else runs.
            bool isShop = (UI.activeScreen.subType == UISubType.ScreenShop && ScreenShop.shopMode == ShopMode.Shop);
            if (isShop)
            {
                RequirePreviousContainer_T.gameObject.SetActive(false);
                UpgradeContainer_T.gameObject.SetActive(false);
                return;
            }
            else
            {
                switch (this.inventoryType)
                {
                    // The materials bar keeps the containers in whatever state they already have,
                    // while every other type hides both.
                    case InvSlotsType.Materialsbar:
                        break;
                    default:
                        RequirePreviousContainer_T.gameObject.SetActive(false);
                        UpgradeContainer_T.gameObject.SetActive(false);
                        break;
                }

            }
        }

    } //end CmpInventoryRow
} //end namespace CALNEVEL
