/*
 * Displays one store item with its name, its cost in gold or gems, and a purchase button. The
 * button turns green or grey depending on CanPurchase, and a click passes the item to the callback
 * only when the item can be bought. The constructor binds the callback and the currency icon once,
 * and Refresh recomputes the text and button state.
 */
using System;
using UnityEngine;

namespace CALNEVEL
{
	public class CmpStoreItem
	{
		public static GameObject prefab;
		public GameObject obj;
		public Transform transform;
		public UILabel nameLabel;
		public UISprite currencyIcon;
		public UILabel costLabel;
		public TinyButton purchaseButton;
		public UISprite purchaseButtonSprite;
		public StoreItemDef storeItem;
		public static string name = "CmpStoreItem";
		private Action<StoreItemDef> _purchaseCallback;

		public CmpStoreItem(Transform parent, Action<StoreItemDef> purchaseCallback, StoreItemDef storeItem)
		{
			this.obj = UIComponents.ObjFromPrefab(ref CmpStoreItem.prefab, name, parent);
			this.transform = this.obj.transform;
			this.transform.name = name;
			this.nameLabel = this.transform.Find("ItemName").GetComponent<UILabel>();
			this.costLabel = this.transform.Find("ItemCost").GetComponent<UILabel>();
			this.currencyIcon = this.transform.Find("CurrencyIcon").GetComponent<UISprite>();
			this.purchaseButtonSprite = this.transform.Find("Purchase").GetComponent<UISprite>();
			this.purchaseButton = this.transform.Find("Purchase").GetComponentInChildren<TinyButton>();
			this._purchaseCallback = purchaseCallback;
			this.purchaseButton.clickCallback = new Action(this.PurchaseClicked);
			// The currency icon is set once here, while Refresh updates only the name, cost and
			// button sprite.
			this.currencyIcon.spriteName = ((!storeItem.costsGems) ? CurrencyType.Gold.GetIconName() : CurrencyType.Gem.GetIconName());
			// Must be assigned before Refresh, because CanPurchase reads this field and not the
			// argument that SetContent receives.
			this.storeItem = storeItem;
			this.Refresh();
		}

		private void PurchaseClicked()
		{
			// The affordability check runs again at click time, so a grey button never triggers
			// the callback even if it was not refreshed.
			if (!this.CanPurchase())
			{
				return;
			}
			if (this._purchaseCallback != null)
			{
				this._purchaseCallback(this.storeItem);
			}
		}

		/// <summary>
		/// Call this after the player's currency changes to recolour the button; it does not change
		/// the currency icon.
		/// </summary>
		public void Refresh()
		{
			this.SetContent(this.storeItem);
		}

		private void SetContent(StoreItemDef storeItem)
		{
			this.nameLabel.text = storeItem.GetItemName();
			this.costLabel.text = ((!storeItem.costsGems) ? storeItem.goldCost.ToString() : storeItem.gemCost.ToString());
			this.purchaseButtonSprite.spriteName = ((!this.CanPurchase()) ? "button_small_grey" : "button_small_green");
		}

		private bool CanPurchase()
		{
			// Only the item's own currency is compared. A gold item costing 100 with 80 gold is
			// not purchasable whatever the gem balance, and the item's own CanPurchase must also
			// pass.
			return ((!storeItem.costsGems && PlayerManager.Gold >= storeItem.goldCost) || (storeItem.costsGems && PlayerManager.Gems >= storeItem.gemCost)) && storeItem.CanPurchase();
		} 

		public void Destroy()
		{
			ObjectPooling.Despawn(this.obj, name);
		}
	}
}
