using System;

namespace CALNEVEL
{
	/// <summary>
	/// The emberprint bonuses sub screen of an outpost; onClosed runs once when the player closes it.
	/// Children: "ContinueButton" (TinyButton).
	/// </summary>
	public class SubScreenEmberprint : UIBase
	{
		public static Action onClosed;

		[NonSerialized] public TinyButton ContinueButton_TinyButton;

		void Awake()
		{
			InstaFindFields();
			ContinueButton_TinyButton.clickCallback = Close;
		}

		public override void Cleanup()
		{
			base.Cleanup();
			Action closed = onClosed;
			onClosed = null;
			if (closed != null)
			{
				closed();
			}
		}
	}
}
