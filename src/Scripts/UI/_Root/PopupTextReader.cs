using System;
using System.Collections;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// Shows a text of the Resources (a TextAsset) under a title; once closed, the popup it was opened from
	/// (returnTo) comes back.
	/// </summary>
	public class PopupTextReader : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public UILabel Title_UILabel;
		[NonSerialized] public UILabel Text_UILabel;
		[NonSerialized] public UIScrollView TextScroll_UIScrollView;
		[NonSerialized] public TinyButton CloseButton_TinyButton;

		UIRequest _returnTo;

		void Awake()
		{
			InstaFindFields();
			CloseButton_TinyButton.clickCallback = Close;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			UITextReaderRequest reader = request as UITextReaderRequest;
			TextAsset text = Game.LoadRes<TextAsset>(reader.textAssetName);
			Title_UILabel.text = reader.title;
			Text_UILabel.text = text != null ? text.text : string.Empty;
			TextScroll_UIScrollView.ResetPosition();
			_returnTo = reader.returnTo;
		}

		public override void Cleanup()
		{
			base.Cleanup();
			if (_returnTo != null)
			{
				UI.PopupRequests.Enqueue(_returnTo);
				_returnTo = null;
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
