using System;
using CALNEVEL;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	// QuestManager's progress rules over QuestDefs' quest 1: step 1 asks for 5 kills of monster 1 (100 gold), step 2 for
	// 3 of item 90 turned in.
	[Collection("Game")]
	public class QuestTests : IDisposable
	{
		public void Dispose()
		{
			Rules.Finish();
		}

		static QuestInstance Quest(int id)
		{
			return QuestManager.GetQuestInstanceById(id);
		}

		static Player NewQuester()
		{
			Player player = Rules.NewPlayer();
			Rules.Settle();
			return player;
		}

		[Fact]
		public void NewPlayerHasEachQuestAtItsFirstStep()
		{
			NewQuester();
			QuestInstance quest = Quest(1);
			Assert.Equal(1, quest.currentStepId);
			Assert.Equal(QuestState.Available, quest.State);
			TaskInstance task = Assert.Single(quest.currentStepTasks);
			Assert.Equal(5, task.goal);
			Assert.Equal(0, task.progress);
		}

		[Fact]
		public void KillOfTheTaskMonsterCountsTowardTheTask()
		{
			Player player = Rules.NewFighter();
			Rules.Settle();
			MonsterDef goblin = Game.Def.MonsterDefs.GetDefOfId(1);
			MonsterDef other = Game.Def.MonsterDefs.GetDefOfId(2);
			ActorFactory.CreateMonster(goblin, 1, 0, Vector3.zero, null, false).TakeDamage(new DamageData { amount = 9999, source = player });
			ActorFactory.CreateMonster(other, 1, 0, Vector3.zero, null, false).TakeDamage(new DamageData { amount = 9999, source = player });
			Assert.Equal(1, Quest(1).currentStepTasks[0].progress);
		}

		[Fact]
		public void TaskProgressStopsAtItsGoal()
		{
			NewQuester();
			TaskInstance task = Quest(1).currentStepTasks[0];
			QuestManager.AddQuestProgress(TaskType.DefeatMonsters, 1, 3);
			Assert.Equal(3, task.progress);
			QuestManager.AddQuestProgress(TaskType.DefeatMonsters, 1, 4);
			Assert.Equal(5, task.progress);
		}

		[Fact]
		public void ProgressThatIsNotCountedOnlyEverRaisesTheTask()
		{
			NewQuester();
			TaskInstance task = Quest(1).currentStepTasks[0];
			task.UpdateProgress(3, false);
			task.UpdateProgress(2, false);
			Assert.Equal(3, task.progress);
		}

		[Fact]
		public void CompletedStepBeginsTheNextAndTheQuestIsUnderway()
		{
			NewQuester();
			QuestManager.AddQuestProgress(TaskType.DefeatMonsters, 1, 5);
			QuestInstance quest = Quest(1);
			Assert.Equal(2, quest.currentStepId);
			Assert.Equal(QuestState.Active, quest.State);
			Assert.Equal(1, quest.inProgressCount);
			Assert.Equal(TaskType.TurnInItem, Assert.Single(quest.currentStepTasks).Def.type);
		}

		[Fact]
		public void CompletedStepRewardIsPaidOnceTheServerAgrees()
		{
			NewQuester();
			long gold = PlayerManager.Gold;
			QuestManager.AddQuestProgress(TaskType.DefeatMonsters, 1, 5);
			Rules.Settle();
			Assert.Equal(gold + 100, PlayerManager.Gold);
		}

		[Fact]
		public void TurnInStepIsFlaggedOnlyWithTheItemsAtHand()
		{
			NewQuester();
			Assert.True(QuestManager.ActiveQuestWithNotifier((QuestNotifier)1));
			QuestManager.AddQuestProgress(TaskType.DefeatMonsters, 1, 5);
			Assert.False(QuestManager.ActiveQuestWithNotifier((QuestNotifier)3));
			PlayerManager.AddItems(new ItemInst { itemDefId = 90, count = 3 });
			QuestManager.RebuildQuestNotifs();
			Assert.True(QuestManager.ActiveQuestWithNotifier((QuestNotifier)3));
		}

		[Fact]
		public void TurningInTheItemsCompletesTheQuestAndUsesThemUp()
		{
			NewQuester();
			QuestManager.AddQuestProgress(TaskType.DefeatMonsters, 1, 5);
			Rules.Settle();
			PlayerManager.AddItems(new ItemInst { itemDefId = 90, count = 4 });
			QuestManager.TurnInQuestItems(1);
			Rules.Settle();
			Assert.Equal(QuestState.Complete, Quest(1).State);
			Assert.True(QuestManager.IsQuestComplete(1));
			Assert.DoesNotContain(Quest(1), QuestManager.GetActiveQuests());
			Assert.Equal(1, PlayerManager.GetItemInstance(90).count);
		}

		[Fact]
		public void ClassLevelTaskIsDoneOnlyAtThatLevel()
		{
			Rules.NewPlayer(Rules.DefFilesWith("QuestDefs", json => ((JArray)json["quests"]).Add(JObject.Parse(
				"{ 'questId': 2, 'allSteps': [ { 'stepId': 1, 'tasks': [ { 'taskId': 1, 'type': 1, 'defId': 0, 'count': 5 } ], 'rewards': [] }," +
				" { 'stepId': 2, 'tasks': [ { 'taskId': 2, 'type': 0, 'defId': 1, 'count': 1 } ], 'rewards': [] } ] }"))));
			Rules.Settle();
			CharacterClassInst adventurer = PlayerManager.CurrentClassInst;
			adventurer.AddXp(100 + 150, Vector3.zero, 0, false, false);
			Assert.Equal(3, adventurer.level);
			Assert.Equal(1, Quest(2).currentStepId);
			Assert.Equal(3, Quest(2).currentStepTasks[0].progress);
			adventurer.AddXp(220 + 300, Vector3.zero, 0, false, false);
			Assert.Equal(2, Quest(2).currentStepId);
		}

		// The quest as it is played: the goblins of the road (monster 1, at nodes 501 and 503) fall to the player's hits,
		// swung by touch, then the letters go to Mixy, the merchant of the outpost, through her chat.
		[Fact]
		public void QuestOneIsDoneByKillsOnTheRoadAndTheLettersTurnedInToMixy()
		{
			ProgressRun.ToGameScreenClear();
			long gold = PlayerManager.Gold;
			ProgressRun.StartAdventure();
			// the nodes with goblins, and their spawn events
			int[,] goblins = { { 501, 1 }, { 503, 5 }, { 501, 1 } };
			for (int i = 0; i < goblins.GetLength(0) && Quest(1).currentStepId == 1; i++)
			{
				MapNodeDef node = Map.CurrentMap.GetMapNode(goblins[i, 0]);
				Game.WarpToNode(node);
				Game.JumpToComponentOnNode(node, goblins[i, 1]);
				int kills = Game.currentStats.kills;
				Assert.True(GameRun.Until(() =>
				{
					// a finger on the right half of the screen swings at the goblins in front
					Minigames.Touch(new Vector3(Screen.width * 0.75f, Screen.height * 0.5f, 0f), 0.1f);
					return Game.currentStats.kills >= kills + 2;
				}));
			}
			Assert.Equal(2, Quest(1).currentStepId);
			Rules.Settle();
			Assert.Equal(gold + 100 + Game.currentStats.goldEarned, PlayerManager.Gold);
			ProgressRun.GiveItems(90, 3);
			ProgressRun.QuitRun();

			float xp = PlayerManager.CurrentClassInst.currentXp;
			ItemInst potions = PlayerManager.GetItemInstance(0);
			int potionCount = potions != null ? potions.count : 0;
			UI.ShowMerchant(1);
			Assert.True(GameRun.Until(() => UI.activeScreen is ScreenShop && UI.activeScreen.state == UIBase.State.Active && GameRun.Tap("Chat")));
			Assert.True(GameRun.Until(() => GameRun.Tap("CmpDialogButton", 1)));
			Assert.True(GameRun.Until(() => PopupDialog.Instance.ContinueArrow_T.gameObject.activeSelf));
			Assert.Equal(LocalizationManager.GetText("dlg_mixy_thanks"), PopupDialog.Instance.Text_UILabel.text);
			// the rewards come once the quest-complete banner has gone, over her line left standing: the talk ends with it
			Assert.True(GameRun.Until(() => UI.activePopup is PopupBonusCollected));
			Assert.False(DialogueTreeManager.dialogueActive);

			Assert.True(QuestManager.IsQuestComplete(1));
			Assert.Null(PlayerManager.GetItemInstance(90));
			Assert.Equal(potionCount + 2, PlayerManager.GetItemInstance(0).count);
			Assert.True(PlayerManager.CurrentClassInst.currentXp > xp || PlayerManager.CurrentClassInst.level > 1);
			JObject server = ProgressRun.ServerData();
			Assert.Null(Play.FindIn(Play.Array(server, "itemData"), "itemDefId", 90));
			Assert.Equal(PlayerManager.Gold, (long)server["gold"]);

			// the quest done, her talk no longer asks for the letters
			Assert.True(GameRun.Until(() => GameRun.Tap("OkButton")));
			Assert.True(GameRun.Until(() => GameRun.Tap("Chat")));
			Assert.True(GameRun.Until(() => PopupDialog.Instance.Text_UILabel.text == "Welcome back, traveller! Thank you again for finding my letters."));
		}
	}
}
