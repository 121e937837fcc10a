using System;
using System.Collections;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The details of a gear (name, icon, attack, description) with Close; and the server calls that upgrade or sell a
	/// gear. Children named after UIDetailsRefs: "Name" (UILabel, TinyLabel), "Icon", "Frame" (UISprite),
	/// "DescLineOne", "DescLineTwo", "AtkLabel", "AtkAmount", "DpsLabel", "DpsAmount" (UILabel), "AttackTypeIcon",
	/// "AttackArrow", "DpsArrow", "UpgradeFill" (UISprite), "UpgradeVal" (UILabel), "CloseButton" (TinyButton).
	/// </summary>
	public class PopupGearDetails : UIBase
	{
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
		[NonSerialized] public UISprite AttackArrow_UISprite;
		[NonSerialized] public TweenPosition AttackArrow_TweenPosition;
		[NonSerialized] public UISprite DpsArrow_UISprite;
		[NonSerialized] public TweenPosition DpsArrow_TweenPosition;
		[NonSerialized] public UISprite UpgradeFill_UISprite;
		[NonSerialized] public UILabel UpgradeVal_UILabel;
		[NonSerialized] public TinyButton CloseButton_TinyButton;

		UIDetailsRefs _refs;

		void Awake()
		{
			InstaFindFields();
			CloseButton_TinyButton.clickCallback = Close;
			_refs = new UIDetailsRefs
			{
				nameLabel = Name_UILabel, nameTinyLabel = Name_TinyLabel, icon = Icon_UISprite, frame = Frame_UISprite,
				descLineOne = DescLineOne_UILabel, descLineTwo = DescLineTwo_UILabel, atkLabel = AtkLabel_UILabel,
				atkAmount = AtkAmount_UILabel, attackTypeIcon = AttackTypeIcon_UISprite, dpsLabel = DpsLabel_UILabel,
				dpsAmount = DpsAmount_UILabel, attackArrowSprite = AttackArrow_UISprite, attackArrowTween = AttackArrow_TweenPosition,
				dpsArrowSprite = DpsArrow_UISprite, dpsArrowTween = DpsArrow_TweenPosition, upgradeFill = UpgradeFill_UISprite,
				upgradeVal = UpgradeVal_UILabel
			};
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			UIGearDetailsRequest gearRequest = request as UIGearDetailsRequest;
			if (gearRequest != null)
			{
				gearRequest.gear.SetUIInfoDetails(_refs, gearRequest.classInst);
			}
		}

		public static void UpgradeGearLevel(GearInstance gear, Action onComplete)
		{
			UpgradeGearRequest request = new UpgradeGearRequest
			{
				function = "PlayerService.UpgradeGear",
				gearId = gear.id
			};
			ServerManager.SendRequest(request, json =>
			{
				UpgradeGearResponse response = JsonUtility.FromJson<UpgradeGearResponse>(json);
				if (response.success)
				{
					PlayerManager.SetGoldAndGemsFromServer(response.goldBalance, response.gemBalance, true);
					gear.level = response.newLevel;
					gear.upgradeLevel++;
					gear.RefreshAttribs();
					Game.player.RefreshAttributes();
				}
				if (onComplete != null)
				{
					onComplete();
				}
			});
		}

		public static void SellGear(GearInstance gear, GearInventoryType inventoryType, Action onConfirmFinish)
		{
			SellGearRequest request = new SellGearRequest
			{
				function = "PlayerService.SellGear",
				gearId = gear.id,
				inventoryType = inventoryType
			};
			ServerManager.SendRequest(request, json =>
			{
				SellGearResponse response = JsonUtility.FromJson<SellGearResponse>(json);
				if (response.success)
				{
					PlayerManager.SetGoldFromServer(response.goldBalance, true);
					PlayerManager.DeleteGearInstance(gear, "FrontIdle");
				}
				if (onConfirmFinish != null)
				{
					onConfirmFinish();
				}
			});
		}
	}
}
