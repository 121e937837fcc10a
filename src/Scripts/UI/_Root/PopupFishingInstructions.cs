using System;

namespace CALNEVEL
{
	/// <summary>
	/// How fishing works, shown the first time; showing stays set until the player closes it.
	/// Children: "OkButton" (TinyButton).
	/// </summary>
	public class PopupFishingInstructions : UIBase
	{
		public static bool showing;

		[NonSerialized] public TinyButton OkButton_TinyButton;

		void Awake()
		{
			InstaFindFields();
			OkButton_TinyButton.clickCallback = Close;
		}

		public override void Cleanup()
		{
			base.Cleanup();
			showing = false;
		}
	}
}
