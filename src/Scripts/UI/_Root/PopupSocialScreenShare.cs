using System;
using System.Collections;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// Shown once UI.ShowSocialScreenSharePopup has taken a screenshot (into the UI settings' screenshot texture, which
	/// the popup's texture shows); once closed, closeCallback runs.
	/// </summary>
	public class PopupSocialScreenShare : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public TinyButton CloseButton_TinyButton;

		Action _closeCallback;

		void Awake()
		{
			InstaFindFields();
			CloseButton_TinyButton.clickCallback = Close;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			_closeCallback = (request as UISocialScreenShareRequest).closeCallback;
		}

		public override void Cleanup()
		{
			base.Cleanup();
			Action closed = _closeCallback;
			_closeCallback = null;
			closed.SafeInvoke();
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
