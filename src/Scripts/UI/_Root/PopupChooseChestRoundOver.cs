using System;
using System.Collections;
using UnityEngine;

namespace CALNEVEL
{
	// Between two rounds of the choose-chest minigame: the round cleared, the chests left closed and the bonus they
	// earned, the hearts left. Continue closes it and the next round starts.
	public class PopupChooseChestRoundOver : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public UILabel Round_UILabel;
		[NonSerialized] public UILabel Unopened_UILabel;
		[NonSerialized] public UILabel Bonus_UILabel;
		[NonSerialized] public UILabel Hearts_UILabel;
		[NonSerialized] public TinyButton ContinueButton_TinyButton;

		Action _closeCallback;

		void Awake()
		{
			InstaFindFields();
			ContinueButton_TinyButton.clickCallback = Close;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			UIChooseChestRoundOverRequest roundRequest = request as UIChooseChestRoundOverRequest;
			_closeCallback = roundRequest.closeCallback;
			Round_UILabel.text = LocalizationManager.GetText("ui_choose_chest_round_complete").Replace("{ROUND}", roundRequest.round.ToString());
			Unopened_UILabel.text = LocalizationManager.GetText("ui_choose_chest_unopened").Replace("{AMOUNT}", roundRequest.numUnopenedChests.ToString());
			Bonus_UILabel.text = LocalizationManager.GetText("ui_choose_chest_bonus").Replace("{POINTS}", roundRequest.bonusPoints.ToString());
			Hearts_UILabel.text = "x" + roundRequest.numHearts;
		}

		public override IEnumerator TransInCR()
		{
			StartCoroutine(FadeInDimCR(BGDim_UISprite));
			Window_T.Pop(0.15f, 0.15f);
			Audio.PlaySound(SoundFXType.MinigameBonus);
			yield return new WaitForSeconds(windowTransSpeed);
		}

		public override IEnumerator TransOutCR()
		{
			yield return FadeOutDimCR(BGDim_UISprite);
		}

		public override void Cleanup()
		{
			base.Cleanup();
			Action closed = _closeCallback;
			_closeCallback = null;
			closed.SafeInvoke();
		}
	}
}
