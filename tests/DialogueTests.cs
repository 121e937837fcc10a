using System;
using CALNEVEL;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The talk of the game: the chat tree of Mixy, the merchant of the outpost (Defs/Dialogue/MixyChat: a greeting with two
	// choices), played in the dialog popup; and the cutscene of node 1802 (Defs/CutScenes/BackToTheHills), reached from the
	// fishing nook the outpost's click-warp leads to, which stops the player for a line of its NPC, once.
	[Collection("Game")]
	public class DialogueTests : IDisposable
	{
		public void Dispose()
		{
			Rules.Finish();
		}

		static PopupDialog LineShown(string token)
		{
			Assert.True(GameRun.Until(() => PopupDialog.Instance != null && PopupDialog.Instance.state == UIBase.State.Active
				&& PopupDialog.Instance.Text_UILabel.text == LocalizationManager.GetText(token)));
			return PopupDialog.Instance;
		}

		// the labels of the choice buttons (CmpDialogButton) the line shows
		static TinyLabel[] ChoiceLabels(PopupDialog popup)
		{
			return popup.ChoiceGrid_UIGrid.GetComponentsInChildren<TinyLabel>();
		}

		[Fact]
		public void MerchantChatShowsAButtonPerChoiceAndEachLeadsToItsLine()
		{
			ProgressRun.ToGameScreenClear();
			UI.ShowMerchant(1);
			Assert.True(GameRun.Until(() => UI.activeScreen is ScreenShop && UI.activeScreen.state == UIBase.State.Active && GameRun.Tap("Chat")));
			Assert.True(DialogueTreeManager.dialogueActive);

			// the greeting waits for a choice: a tap elsewhere doesn't end it
			PopupDialog popup = LineShown("dlg_mixy_greet");
			Assert.Equal("Mixy", popup.SpeakerName_UILabel.text);
			Assert.True(GameRun.Until(() => ChoiceLabels(popup).Length > 0));
			Assert.Equal(new[] { "dlg_mixy_choice_letters", "dlg_mixy_choice_bye" }, Array.ConvertAll(ChoiceLabels(popup), l => l.Token));
			Assert.False(popup.ContinueArrow_T.gameObject.activeSelf);
			Assert.True(GameRun.Tap("TapArea"));
			GameRun.Frames(0.5f);
			Assert.Equal(LocalizationManager.GetText("dlg_mixy_greet"), popup.Text_UILabel.text);

			// without the letters, the first choice leads to the line asking for them; nothing is turned in
			Assert.True(GameRun.Tap("CmpDialogButton", 1));
			LineShown("dlg_mixy_no_letters");
			Assert.Empty(ChoiceLabels(popup));
			Assert.False(QuestManager.turningInQuestItems);
			Assert.True(GameRun.Until(() => popup.ContinueArrow_T.gameObject.activeSelf && GameRun.Tap("TapArea")));
			Assert.True(GameRun.Until(() => !DialogueTreeManager.dialogueActive && UI.activePopup == null));

			// the second choice says goodbye
			Assert.True(GameRun.Tap("Chat"));
			LineShown("dlg_mixy_greet");
			Assert.True(GameRun.Until(() => GameRun.Tap("CmpDialogButton", 2)));
			LineShown("dlg_mixy_bye");
			Assert.True(GameRun.Until(() => popup.ContinueArrow_T.gameObject.activeSelf && GameRun.Tap("TapArea")));
			Assert.True(GameRun.Until(() => !DialogueTreeManager.dialogueActive && UI.activePopup == null));
			Assert.Equal(1, QuestManager.GetQuestInstanceById(1).currentStepId);
			// a talk's condition on a quest not complete holds for a quest the player never started
			Assert.Null(QuestManager.GetQuestInstanceById(2));
			Assert.True(new DialogueCondition { condition = DialogConditionType.QuestComplete, comparison = ConditionComparison.NotEqualTo, defId = 2 }.Evaluate());
		}

		[Fact]
		public void CutsceneAtTheHillsEndStopsThePlayerForItsLineOnce()
		{
			// an angler touches the outpost's click-warp to the fishing nook of area 18; leaving the nook leads on to its exit
			string device = "hills-" + Guid.NewGuid().ToString("N");
			GameRun.ToGameScreen(device);
			bool angler = false;
			ServerManager.SendRequest(new DEBUG_BasicRequest { function = "DebugService.BecomeAnAngler" }, json => angler = true);
			Assert.True(GameRun.Until(() => angler));
			GameRun.Launch(device);
			ProgressRun.BackOnGameScreen();
			ProgressRun.StartAdventure();
			Game.WarpToNode(Map.CurrentMap.GetMapNode(503));
			Assert.True(GameRun.Until(() =>
			{
				ProgressRun.HitMonsters(m => true);
				return Game.player.InOutpost && Game.player.reachedOutpostCenter;
			}));
			Assert.True(GameRun.Until(() => UI.activeSubscreen is SubScreenEmberprint && UI.activeSubscreen.state == UIBase.State.Active && GameRun.Tap("ContinueButton")));
			Assert.True(GameRun.Until(() => UI.activeSubscreen == null));
			Minigames.Touch(Minigames.ScreenPoint(UnityEngine.Object.FindObjectOfType<ClickWarp>().Renderer_SpriteRenderer.bounds.center), 0.1f);
			Assert.True(GameRun.Until(() => UI.activePopup is PopupFishingInstructions && GameRun.Tap("OkButton")));
			Assert.Equal(1801, Game.player.onSection.currentNode.id);
			Assert.True(GameRun.Until(() => ScreenHUD.instance.FishingButton_LBL_UILabel.text == LocalizationManager.GetText("ui_fishing_leave")));
			Assert.True(GameRun.Tap("FishingControlButton"));
			MapNodeDef node = Map.CurrentMap.GetMapNode(1802);
			Assert.True(GameRun.Until(() => CutSceneManager.cutSceneActiveOrSuspended));
			Assert.Same(node, Game.player.onSection.currentNode);
			Assert.Equal(GameState.Cutscene, Game.state);

			// the player's stand-in takes the stage while the NPC speaks
			PopupDialog popup = LineShown("cut_back_to_the_hills_1");
			Assert.Equal("Ludvig", popup.SpeakerName_UILabel.text);
			Assert.False(Game.player.gameObject.activeSelf);
			Assert.True(GameRun.Until(() => popup.ContinueArrow_T.gameObject.activeSelf && GameRun.Tap("TapArea")));
			Assert.True(GameRun.Until(() => !CutSceneManager.cutSceneActiveOrSuspended && UI.activePopup == null));
			Assert.Equal(GameState.Playing, Game.state);
			Assert.True(Game.player.gameObject.activeSelf);
			Assert.True(Game.localDataInstance.HasCutSceneBeenSeen(CutSceneId.BackToTheHills));

			// at the sign of the next node the right way leads into area 19
			Assert.True(GameRun.Until(() => GameRun.Tap("RightButton")));
			Assert.True(GameRun.Until(() => Game.player.currentArea.id == 19));

			// seen, it doesn't stop the player again
			Game.WarpToNode(node);
			GameRun.Frames(3f);
			Assert.False(CutSceneManager.cutSceneActiveOrSuspended);
			Assert.True(Game.player.distanceOnSection > 4f);
		}
	}
}
