using System;
using System.Collections;

namespace CALNEVEL
{
	/// <summary>
	/// The popup celebrating a caught fish; the player admires the catch until it closes, then fishing goes on (the
	/// bobber came back while the player admired it, so leaving is offered now).
	/// Children: "BGDim" (UISprite), "FishName" (UILabel: the caught fish's name), "OkButton" (TinyButton).
	/// </summary>
	public class PopupCaughtAFish : UIBase
	{
		public static bool admiringCatch;

		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public UILabel FishName_UILabel;
		[NonSerialized] public TinyButton OkButton_TinyButton;

		void Awake()
		{
			InstaFindFields();
			OkButton_TinyButton.clickCallback = Close;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			FishName_UILabel.text = ((UICaughtAFishRequest)request).caught.Def.ItemDef.LocalizedName;
			FishingManager.popupCaughtAFish = this;
			admiringCatch = true;
		}

		public override IEnumerator TransInCR()
		{
			StartCoroutine(FadeInDimCR(BGDim_UISprite));
			yield return MoveInCR(cachedTransform);
		}

		public override IEnumerator TransOutCR()
		{
			StartCoroutine(FadeOutDimCR(BGDim_UISprite));
			yield return MoveOutCR(cachedTransform);
		}

		public override void Cleanup()
		{
			base.Cleanup();
			admiringCatch = false;
			ScreenHUD.instance.SetFishControl(FishControlState.Leave);
			FishingManager.CaughtFishPopupCallback();
		}
	}
}
