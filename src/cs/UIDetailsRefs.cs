namespace CALNEVEL
{
	/// <summary>
	/// The widgets of a details panel that an inventory item fills in (IInventoryItem.SetUIInfoDetails).
	/// Any of them may be missing from a given panel.
	/// </summary>
	public class UIDetailsRefs
	{
		public UILabel nameLabel;
		public TinyLabel nameTinyLabel;
		public UISprite icon;
		public UISprite frame;
		public UILabel descLineOne;
		public UILabel descLineTwo;
		public UILabel atkLabel;
		public UILabel atkAmount;
		public UISprite attackTypeIcon;
		public UILabel dpsLabel;
		public UILabel dpsAmount;
		public UISprite attackArrowSprite;
		public TweenPosition attackArrowTween;
		public UISprite dpsArrowSprite;
		public TweenPosition dpsArrowTween;
		public UILabel upgradeVal;
		public UISprite upgradeFill;

		// empties every label and sprite, so that an item only shows what it sets
		public void ClearAllUIElements()
		{
			Clear(nameLabel);
			Clear(descLineOne);
			Clear(descLineTwo);
			Clear(atkLabel);
			Clear(atkAmount);
			Clear(dpsLabel);
			Clear(dpsAmount);
			Clear(upgradeVal);
			Clear(icon);
			Clear(frame);
			Clear(attackTypeIcon);
			Clear(attackArrowSprite);
			Clear(dpsArrowSprite);
			if (upgradeFill != null)
			{
				upgradeFill.fillAmount = 0f;
			}
		}

		static void Clear(UILabel label)
		{
			if (label != null)
			{
				label.text = string.Empty;
			}
		}

		static void Clear(UISprite sprite)
		{
			if (sprite != null)
			{
				sprite.spriteName = string.Empty;
			}
		}
	}
}
