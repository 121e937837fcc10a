using System;
using System.Collections;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The details of an ability of the inventory, refreshed (with a star burst) when it is upgraded.
	/// Children: "Name" (UILabel, TinyLabel), "Icon", "Frame" (UISprite), "DescLineOne", "DescLineTwo" (UILabel),
	/// "CloseButton" (TinyButton).
	/// </summary>
	public class PopupAbilityDetails : UIBase
	{
		public static PopupAbilityDetails instance;

		[NonSerialized] public UILabel Name_UILabel;
		[NonSerialized] public TinyLabel Name_TinyLabel;
		[NonSerialized] public UISprite Icon_UISprite;
		[NonSerialized] public UISprite Frame_UISprite;
		[NonSerialized] public UILabel DescLineOne_UILabel;
		[NonSerialized] public UILabel DescLineTwo_UILabel;
		[NonSerialized] public TinyButton CloseButton_TinyButton;

		UIDetailsRefs _refs;
		AbilityInventoryItem _ability;

		void Awake()
		{
			instance = this;
			InstaFindFields();
			CloseButton_TinyButton.clickCallback = Close;
			_refs = new UIDetailsRefs
			{
				nameLabel = Name_UILabel, nameTinyLabel = Name_TinyLabel, icon = Icon_UISprite, frame = Frame_UISprite,
				descLineOne = DescLineOne_UILabel, descLineTwo = DescLineTwo_UILabel
			};
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			AbilityDetailsRequest abilityRequest = request as AbilityDetailsRequest;
			_ability = abilityRequest != null ? abilityRequest.item.ability : null;
			Refresh();
		}

		void Refresh()
		{
			if (_ability != null)
			{
				_ability.SetUIInfoDetails(_refs, PlayerManager.CurrentClassInst);
			}
		}

		public void OnUpgraded()
		{
			Refresh();
			CmpUIAnim.ShowStarBurst(Icon_UISprite.transform.position, Icon_UISprite.transform);
		}
	}
}
