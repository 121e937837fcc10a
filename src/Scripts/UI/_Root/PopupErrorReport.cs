using System;
using System.Collections;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// Shows an error the game ran into (its message and stack trace) and offers to send it: Submit logs it on the
	/// server (Game.SubmitError) and closes once sent, Cancel closes.
	/// </summary>
	public class PopupErrorReport : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public UILabel Message_UILabel;
		[NonSerialized] public UILabel StackTrace_UILabel;
		[NonSerialized] public TinyButton SubmitButton_TinyButton;
		[NonSerialized] public TinyButton CancelButton_TinyButton;
		[NonSerialized] public TinyUIAnim Spinner_TinyUIAnim;

		UIShowErrorReportPopup _request;

		void Awake()
		{
			InstaFindFields();
			SubmitButton_TinyButton.clickCallback = Submit;
			CancelButton_TinyButton.clickCallback = Close;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			_request = request as UIShowErrorReportPopup;
			Message_UILabel.text = _request.logMessage;
			StackTrace_UILabel.text = _request.stackTrace;
			SubmitButton_TinyButton.SetActive(true);
			UIComponents.HideSpinner(Spinner_TinyUIAnim);
		}

		void Submit()
		{
			SubmitButton_TinyButton.SetActive(false);
			UIComponents.ShowSpinner(Spinner_TinyUIAnim);
			Game.SubmitError(_request.logMessage, _request.stackTrace, Close);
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
