using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	/// <summary>
	/// The news popup: the available news, each with its title and text, marked as seen once shown; onClose runs once
	/// when the player closes it. Children: "CloseButton" (TinyButton), "NewsText" (UILabel).
	/// </summary>
	public class PopupNews : UIBase
	{
		public static Action onClose;

		[NonSerialized] public TinyButton CloseButton_TinyButton;
		[NonSerialized] public UILabel NewsText_UILabel;

		void Awake()
		{
			InstaFindFields();
			CloseButton_TinyButton.clickCallback = Close;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			List<NewsDef> news = DefManager.GetSortedAvailableNews();
			List<string> texts = new List<string>();
			for (int i = 0; i < news.Count; ++i)
			{
				texts.Add(Game.TEXT(news[i].titleToken) + "\n" + Game.TEXT(news[i].bodyToken));
				if (!Game.localDataInstance.HasSeenNewsItem(news[i].id))
				{
					Game.localDataInstance.seenNewsIds.Add(news[i].id);
				}
			}
			NewsText_UILabel.text = string.Join("\n\n", texts);
			Game.SaveLocalDataToDisk();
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
