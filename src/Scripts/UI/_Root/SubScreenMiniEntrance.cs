using System;
using System.Collections;
using UnityEngine;

namespace CALNEVEL
{
	// The entrance of the minigame the player stands at (Game.currentStats.currentMiniGameDef): its name, description
	// and best score, the free plays left or when the next one comes. Play starts the minigame with a free play; out
	// of free plays, Pay buys one with gems first. Rules and Prizes show the minigame's popups; Leave goes back to the
	// minigame's sign or walks on.
	public class SubScreenMiniEntrance : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Main_T;
		[NonSerialized] public UILabel Name_UILabel;
		[NonSerialized] public UILabel Description_UILabel;
		[NonSerialized] public UISprite Icon_UISprite;
		[NonSerialized] public UILabel BestScore_UILabel;
		[NonSerialized] public UILabel Plays_UILabel;
		[NonSerialized] public Transform Play_T;
		[NonSerialized] public TinyButton PlayButton_TinyButton;
		[NonSerialized] public Transform Pay_T;
		[NonSerialized] public TinyButton PayButton_TinyButton;
		[NonSerialized] public UILabel PayAmount_UILabel;
		[NonSerialized] public TinyButton RulesButton_TinyButton;
		[NonSerialized] public TinyButton PrizesButton_TinyButton;
		[NonSerialized] public TinyButton LeaveButton_TinyButton;

		MinigameDef _def;
		bool _inRequest;
		bool _playOnClose;

		void Awake()
		{
			InstaFindFields();
			transInPos = UIPosition.BottomCenter;
			transOutPos = UIPosition.BottomCenter;
			PlayButton_TinyButton.clickCallback = Play;
			PayButton_TinyButton.clickCallback = PayToPlay;
			RulesButton_TinyButton.clickCallback = () => UI.ShowMinigameRules(new PopupMinigameRulesRequest());
			PrizesButton_TinyButton.clickCallback = () => UI.ShowMinigamePrizes(new PopupPrizesRequest());
			LeaveButton_TinyButton.clickCallback = Leave;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			_def = Game.currentStats.currentMiniGameDef;
			_inRequest = false;
			_playOnClose = false;
			Name_UILabel.text = _def.Name;
			Description_UILabel.text = _def.Desc;
			Icon_UISprite.spriteName = _def.LargeIcon;
			MinigameInst inst = PlayerManager.minigameData.GetInst(_def.id);
			BestScore_UILabel.text = LocalizationManager.GetText("ui_minigame_best_score").Replace("{SCORE}", (inst != null ? inst.highestScore : 0).ToCommaString());
			RefreshPlays();
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);
			RefreshPlays();
		}

		void RefreshPlays()
		{
			MinigameData data = PlayerManager.minigameData;
			int plays = data.freePlayCharges + data.bonusPlayCount;
			bool canPlay = plays > 0;
			Plays_UILabel.text = canPlay ? LocalizationManager.GetText("ui_minigame_free_plays").Replace("{AMOUNT}", plays.ToString())
				: LocalizationManager.GetText("ui_common_readyin").Replace("{TIME}", ServerManager.GetTimeLeftString(data.freePlayTimestampUnix));
			Play_T.SetActive(canPlay && !_inRequest);
			Pay_T.SetActive(!canPlay && !_inRequest);
			PayAmount_UILabel.text = DefManager.miniGameDataFile.GemCost.ToString();
		}

		void Play()
		{
			if (_inRequest || _playOnClose)
			{
				return;
			}
			_playOnClose = true;
			Close();
		}

		void PayToPlay()
		{
			if (_inRequest || _playOnClose)
			{
				return;
			}
			if (PlayerManager.Gems < DefManager.miniGameDataFile.GemCost)
			{
				UI.ShowNotEnoughGems();
				return;
			}
			_inRequest = true;
			PlayerManager.SpeedUpMinigameCooldown(success =>
			{
				_inRequest = false;
				if (success)
				{
					Play();
				}
			});
		}

		void Leave()
		{
			if (_inRequest || _playOnClose)
			{
				return;
			}
			Close();
			// back where a played minigame leaves the player (its sign), else on along the road
			if (Game.nodeToWarpBackTo != null)
			{
				Game.WarpToNode(Game.nodeToWarpBackTo);
				Game.nodeToWarpBackTo = null;
			}
			else
			{
				Game.player.ContinueWalking();
			}
		}

		public override IEnumerator TransInCR()
		{
			StartCoroutine(FadeInDimCR(BGDim_UISprite));
			yield return MoveInCR(Main_T);
		}

		public override IEnumerator TransOutCR()
		{
			StartCoroutine(FadeOutDimCR(BGDim_UISprite));
			yield return MoveOutCR(Main_T);
		}

		public override void Cleanup()
		{
			base.Cleanup();
			if (_playOnClose)
			{
				_playOnClose = false;
				Game.StartMinigame(_def.GetMinigameInst());
			}
		}
	}
}
