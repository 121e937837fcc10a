using System;
using System.Collections;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The popup of UI.ShowConfirmation: a title, a body and Yes/No buttons (an OkRequest or ErrorRequest has only
	/// the one button). Yes runs confirmCallBack (and closes unless closeOnConfirm is off), No closes and runs noCallBack.
	/// </summary>
	public class PopupConfirm : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public UILabel Title_UILabel;
		[NonSerialized] public UILabel Body_UILabel;
		[NonSerialized] public TinyButton YesButton_TinyButton;
		[NonSerialized] public UILabel YesLabel_UILabel;
		[NonSerialized] public TinyButton NoButton_TinyButton;
		[NonSerialized] public UILabel NoLabel_UILabel;

		ConfirmRequest _request;

		void Awake()
		{
			InstaFindFields();
			YesButton_TinyButton.clickCallback = YesClicked;
			NoButton_TinyButton.clickCallback = NoClicked;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			_request = request as ConfirmRequest;
			bool oneButton = _request is OkRequest || _request is ErrorRequest;
			Title_UILabel.text = _request.title;
			Body_UILabel.text = _request.body;
			YesLabel_UILabel.text = !string.IsNullOrEmpty(_request.yesText) ? _request.yesText
				: LocalizationManager.GetText(oneButton ? "ui_common_okay" : "ui_confirmation_yes");
			NoLabel_UILabel.text = !string.IsNullOrEmpty(_request.noText) ? _request.noText : LocalizationManager.GetText("ui_confirmation_no");
			NoButton_TinyButton.SetActive(!oneButton);
		}

		void YesClicked()
		{
			if (state == State.TransOut)
			{
				return;
			}
			Action confirm = _request.confirmCallBack;
			if (_request.closeOnConfirm)
			{
				Close();
			}
			if (confirm != null)
			{
				confirm();
			}
		}

		void NoClicked()
		{
			if (state == State.TransOut)
			{
				return;
			}
			Action no = _request.noCallBack;
			Close();
			if (no != null)
			{
				no();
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
