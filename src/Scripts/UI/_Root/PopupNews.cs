using System;

namespace CALNEVEL
{
	/// <summary>
	/// The news popup; onClose runs once when the player closes it. Children: "CloseButton" (TinyButton).
	/// </summary>
	public class PopupNews : UIBase
	{
		public static Action onClose;

		[NonSerialized] public TinyButton CloseButton_TinyButton;

		void Awake()
		{
			InstaFindFields();
			CloseButton_TinyButton.clickCallback = Close;
		}

		public override void Cleanup()
		{
			base.Cleanup();
			Action closed = onClose;
			onClose = null;
			if (closed != null)
			{
				closed();
			}
		}
	}
}
