using System;
using System.Collections;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The player picks the name others see (also in a guild): Save sends it to the server and keeps it in the display
	/// data; closing without a name doesn't ask again at start.
	/// </summary>
	public class PopupGuildMemberNameEntry : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public UIInput NameInput_UIInput;
		[NonSerialized] public UILabel NameInput_UILabel;
		[NonSerialized] public TinyButton SaveButton_TinyButton;
		[NonSerialized] public TinyButton CloseButton_TinyButton;
		[NonSerialized] public TinyUIAnim Spinner_TinyUIAnim;

		bool _inServerRequest;

		void Awake()
		{
			InstaFindFields();
			SaveButton_TinyButton.clickCallback = Save;
			CloseButton_TinyButton.clickCallback = CloseThis;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			NameInput_UIInput.value = PlayerManager.DisplayName;
			_inServerRequest = false;
			SaveButton_TinyButton.SetActive(true);
			UIComponents.HideSpinner(Spinner_TinyUIAnim);
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);
			NameInput_UILabel.text = NameInput_UIInput.value;
		}

		void Save()
		{
			string name = NameInput_UIInput.value.Trim();
			if (_inServerRequest || name.Length == 0)
			{
				return;
			}
			_inServerRequest = true;
			SaveButton_TinyButton.SetActive(false);
			UIComponents.ShowSpinner(Spinner_TinyUIAnim);
			ChangeDisplayNameRequest request = new ChangeDisplayNameRequest
			{
				function = "PlayerService.ChangeDisplayName",
				name = name
			};
			ServerManager.SendRequest(request, OnNameChanged, error => { _inServerRequest = false; CloseThis(); });
		}

		void OnNameChanged(string json)
		{
			_inServerRequest = false;
			ChangeDisplayNameResponse response = JsonUtility.FromJson<ChangeDisplayNameResponse>(json);
			if (response.success)
			{
				PlayerManager.displayData.name = response.name;
				Game.SaveCharacterDisplayDataToDisk(PlayerManager.displayData);
				// the player's own guild member entry carries the display data, so the guild's list shows the new name
				PlayerManager.RefreshDisplayData();
				InnerScreenGuild.instance.RefreshMainContent();
			}
			CloseThis();
		}

		void CloseThis()
		{
			if (_inServerRequest)
			{
				return;
			}
			Game.localDataInstance.closedNamePopup = true;
			Game.SaveLocalDataToDisk();
			Close();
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
