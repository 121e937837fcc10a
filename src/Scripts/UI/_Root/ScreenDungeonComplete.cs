using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace CALNEVEL
{
	// The screen after a dungeon is cleared: the run's time, kills, gold and xp and the loot found (Game.EndGame's
	// ScreenBattleOver.contents), which goes to the player as it shows. Continue goes back to the dungeons of the game
	// screen; gear that found no room goes to the item transfer screen.
	public class ScreenDungeonComplete : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Main_T;
		[NonSerialized] public UILabel TimeVal_UILabel;
		[NonSerialized] public UILabel KillsVal_UILabel;
		[NonSerialized] public UILabel GoldVal_UILabel;
		[NonSerialized] public UILabel XpVal_UILabel;
		[NonSerialized] public UILabel Loot_UILabel;
		[NonSerialized] public TinyButton ContinueButton_TinyButton;

		ScreenBattleOver.Content _contents;

		void Awake()
		{
			InstaFindFields();
			ContinueButton_TinyButton.clickCallback = ClickedContinue;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			_contents = ScreenBattleOver.contents;
			TimeVal_UILabel.text = _contents.timeSpan.ToHMSTimeLeftString();
			KillsVal_UILabel.text = _contents.kills.ToCommaString();
			GoldVal_UILabel.text = _contents.earnedGold.ToCommaString();
			XpVal_UILabel.text = ((int)_contents.xpEarned).ToCommaString();

			StringBuilder loot = new StringBuilder();
			for (int i = 0; i < _contents.newLoot.Count; i++)
			{
				if (loot.Length > 0)
				{
					loot.Append('\n');
				}
				loot.Append(_contents.newLoot[i].GetLootDropMiniLootName());
			}
			Loot_UILabel.text = loot.ToString();

			if (ScreenBattleOver.AddLootToPlayer())
			{
				Game.SaveLocalDataToDisk();
			}
		}

		void ClickedContinue()
		{
			ScreenGame.innerScreenToDefaultTo = InnerScreenType.InnerScreenBattle;
			UI.ShowScreen(UISubType.ScreenGame);
			Game.SetGameState(GameState.Idle);
			Game.StartCR(ShowDungeonsCR());
		}

		// the dungeons slide in over the battle page once the game screen is in, as its Dungeons button brings them
		static IEnumerator ShowDungeonsCR()
		{
			while (!(UI.activeScreen is ScreenGame) || UI.activeScreen.state != State.Active)
			{
				yield return null;
			}
			ScreenGame.ShowDungeons();
		}

		public override IEnumerator TransInCR()
		{
			Audio.PlaySound(SoundFXType.BattleVictoryFanfare);
			StartCoroutine(FadeInDimCR(BGDim_UISprite));
			Main_T.Pop(0.15f, 0.15f);
			yield return new WaitForSeconds(windowTransSpeed);
		}

		public override IEnumerator TransOutCR()
		{
			yield return FadeOutDimCR(BGDim_UISprite);
		}

		public override void Cleanup()
		{
			base.Cleanup();
			if (_contents != null && _contents.notEnoughInvSpace)
			{
				List<ILootDrop> left = _contents.loot.FindAll(l => l is GearInstance || l is ChestInst);
				UI.ShowLootTransferScreen(LootTransferMode.Battle, left.ToArray());
			}
			_contents = null;
		}
	}
}
