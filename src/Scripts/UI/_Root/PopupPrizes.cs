using System;
using System.Collections;
using System.Text;
using UnityEngine;

namespace CALNEVEL
{
	// The prizes of the current minigame (Game.currentStats.currentMiniGameDef): the score each prize needs and its
	// reward, those claimed since the last prize reset marked, and when the prizes reset; then the one-time prizes,
	// marked once claimed.
	public class PopupPrizes : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public UILabel Prizes_UILabel;
		[NonSerialized] public UILabel OneTimePrizes_UILabel;
		[NonSerialized] public UILabel ResetTime_UILabel;
		[NonSerialized] public TinyButton OkButton_TinyButton;

		void Awake()
		{
			InstaFindFields();
			OkButton_TinyButton.clickCallback = Close;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			MinigameDef def = Game.currentStats.currentMiniGameDef;
			MinigameInst inst = PlayerManager.minigameData.GetInst(def.id);
			Prizes_UILabel.text = PrizeLines(def.prizes, inst != null ? inst.claimedPrizeIds : null);
			OneTimePrizes_UILabel.text = PrizeLines(def.oneTimePrizes, inst != null ? inst.oneTimePrizeIds : null);
			ResetTime_UILabel.text = LocalizationManager.GetText("ui_minigame_prizes_reset")
				.Replace("{TIME}", ServerManager.GetTimeLeftString(PlayerManager.minigameData.prizeResetTimestampUnix));
		}

		static string PrizeLines(MinigamePrizeDef[] prizes, int[] claimedIds)
		{
			StringBuilder lines = new StringBuilder();
			for (int i = 0; i < prizes.Length; i++)
			{
				MinigamePrizeDef prize = prizes[i];
				if (i > 0)
				{
					lines.Append('\n');
				}
				lines.Append(LocalizationManager.GetText("ui_minigame_prize_line").Replace("{SCORE}", prize.score.ToCommaString()).Replace("{REWARD}", prize.reward.Name));
				if (claimedIds != null && Array.IndexOf(claimedIds, prize.id) >= 0)
				{
					lines.Append(' ').Append(LocalizationManager.GetText("ui_minigame_prize_claimed"));
				}
			}
			return lines.ToString();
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
