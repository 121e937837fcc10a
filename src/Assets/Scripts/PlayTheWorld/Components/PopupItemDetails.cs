using System;
using System.Collections;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The details of an item: name, icon, description and the count owned (or the stack a shop sells). A consumable of
	/// the inventory can be used (showUse); a shop's item shows its cost and a Buy button that runs buyCallback.
	/// </summary>
	public class PopupItemDetails : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public UILabel Name_UILabel;
		[NonSerialized] public TinyLabel Name_TinyLabel;
		[NonSerialized] public UISprite Icon_UISprite;
		[NonSerialized] public UISprite Frame_UISprite;
		[NonSerialized] public UILabel DescLineOne_UILabel;
		[NonSerialized] public UILabel DescLineTwo_UILabel;
		[NonSerialized] public UILabel Quantity_UILabel;
		[NonSerialized] public TinyButton UseButton_TinyButton;
		[NonSerialized] public TinyButton BuyButton_TinyButton;
		[NonSerialized] public UILabel BuyCost_UILabel;
		[NonSerialized] public UISprite BuyCurrencyIcon_UISprite;
		[NonSerialized] public TinyButton CloseButton_TinyButton;

		UIDetailsRefs _refs;
		UIItemDetailsRequest _request;

		void Awake()
		{
			InstaFindFields();
			CloseButton_TinyButton.clickCallback = Close;
			UseButton_TinyButton.clickCallback = UseItem;
			BuyButton_TinyButton.clickCallback = BuyItem;
			_refs = new UIDetailsRefs
			{
				nameLabel = Name_UILabel, nameTinyLabel = Name_TinyLabel, icon = Icon_UISprite, frame = Frame_UISprite,
				descLineOne = DescLineOne_UILabel, descLineTwo = DescLineTwo_UILabel
			};
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			_request = request as UIItemDetailsRequest;
			ItemInst item = _request.item;
			item.SetUIInfoDetails(_refs, _request.characterClass);
			Quantity_UILabel.text = !string.IsNullOrEmpty(_request.quantity) ? _request.quantity : "x" + item.count;
			UseButton_TinyButton.SetActive(_request.showUse && item.count > 0 && item.Def.type == ItemType.Consumable);
			bool forSale = _request.buyCallback != null;
			BuyButton_TinyButton.SetActive(forSale);
			if (forSale)
			{
				BuyCost_UILabel.text = _request.cost;
				BuyCurrencyIcon_UISprite.spriteName = _request.currencyType.GetIconName();
			}
		}

		void UseItem()
		{
			PlayerManager.UseConsumable(_request.item);
			if (InnerScreenInventory.instance != null)
			{
				InnerScreenInventory.instance.RefreshUI(true);
			}
			Close();
		}

		void BuyItem()
		{
			Action buy = _request.buyCallback;
			Close();
			buy();
		}

		public override IEnumerator TransInCR()
		{
			StartCoroutine(FadeInDimCR(BGDim_UISprite));
			Window_T.Pop(0.15f, 0.15f);
			yield return new WaitForSeconds(windowTransSpeed);
		}

		public override IEnumerator TransOutCR()
		{
			yield return FadeOutDimCR(BGDim_UISprite);
		}
	}
}
