using System;
using System.Collections;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// Asks to recycle a gear for its gold: shows the gear and the gold it gives. Recycle sells it on the server, then
	/// refreshCallback runs; Cancel closes.
	/// </summary>
	public class PopupRecycleGear : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public UILabel Name_UILabel;
		[NonSerialized] public TinyLabel Name_TinyLabel;
		[NonSerialized] public UISprite Icon_UISprite;
		[NonSerialized] public UISprite Frame_UISprite;
		[NonSerialized] public UILabel DescLineOne_UILabel;
		[NonSerialized] public UILabel DescLineTwo_UILabel;
		[NonSerialized] public UILabel AtkLabel_UILabel;
		[NonSerialized] public UILabel AtkAmount_UILabel;
		[NonSerialized] public UILabel DpsLabel_UILabel;
		[NonSerialized] public UILabel DpsAmount_UILabel;
		[NonSerialized] public UISprite AttackTypeIcon_UISprite;
		[NonSerialized] public UILabel Gold_UILabel;
		[NonSerialized] public TinyButton RecycleButton_TinyButton;
		[NonSerialized] public TinyButton CancelButton_TinyButton;
		[NonSerialized] public TinyUIAnim Spinner_TinyUIAnim;

		UIDetailsRefs _refs;
		UIRecycleGearRequest _request;

		void Awake()
		{
			InstaFindFields();
			CancelButton_TinyButton.clickCallback = CloseThis;
			RecycleButton_TinyButton.clickCallback = Recycle;
			_refs = new UIDetailsRefs
			{
				nameLabel = Name_UILabel, nameTinyLabel = Name_TinyLabel, icon = Icon_UISprite, frame = Frame_UISprite,
				descLineOne = DescLineOne_UILabel, descLineTwo = DescLineTwo_UILabel, atkLabel = AtkLabel_UILabel,
				atkAmount = AtkAmount_UILabel, attackTypeIcon = AttackTypeIcon_UISprite, dpsLabel = DpsLabel_UILabel,
				dpsAmount = DpsAmount_UILabel
			};
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			_request = request as UIRecycleGearRequest;
			_request.gear.SetUIInfoDetails(_refs, PlayerManager.CurrentClassInst);
			Gold_UILabel.text = _request.gear.GetGoldSellCost().ToString();
			RecycleButton_TinyButton.SetActive(true);
			UIComponents.HideSpinner(Spinner_TinyUIAnim);
		}

		void Recycle()
		{
			GearInstance gear = _request.gear;
			if (gear.activeServerRequest)
			{
				return;
			}
			gear.activeServerRequest = true;
			RecycleButton_TinyButton.SetActive(false);
			UIComponents.ShowSpinner(Spinner_TinyUIAnim);
			int gold = gear.GetGoldSellCost();
			PopupGearDetails.SellGear(gear, GearInventoryType.Inventory, () =>
			{
				gear.activeServerRequest = false;
				UIComponents.HideSpinner(Spinner_TinyUIAnim);
				MetricManager.Submit(MetricType.GearRecycled, "Rarity", gear.rarity.ToString());
				UI.ShowAnimationAt(UI.labelOverlay.cachedTransform, Icon_UISprite.transform.position, UIAnimationType.RecycleScrap, 1000);
				UI.ShowCoins(Icon_UISprite, gold);
				Close();
				_request.refreshCallback.SafeInvoke();
			});
		}

		void CloseThis()
		{
			if (!_request.gear.activeServerRequest)
			{
				Close();
			}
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
