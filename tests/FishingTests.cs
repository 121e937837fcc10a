using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using CALNEVEL;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Fishing at nook 0 (area 18): node 1801 readies the nook as the player walks in and stops the player at the shore.
	[Collection("Game")]
	public class FishingTests : IDisposable
	{
		public void Dispose()
		{
			Input.SetMouse(false, Vector3.zero);
			Rules.Finish();
		}

		static object Field(string name)
		{
			return typeof(FishingManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		}

		static void Send(AuthenticatedServerRequest request)
		{
			bool answered = false;
			ServerManager.SendRequest(request, json => answered = true);
			Assert.True(GameRun.Until(() => answered));
		}

		// Casts, twitches the lure now and then until a fish comes, lets it nibble, and reels the hooked fish in while the
		// line holds; until a fish is caught.
		static bool FishUntilACatch(float seconds)
		{
			Vector3 shore = Minigames.ScreenPoint(Game.player.transform.position);
			float time = 0f;
			while (((IList)Field("_caughtFish")).Count == 0)
			{
				if (time > seconds)
				{
					return false;
				}
				if (!(bool)Field("_lineCast") && FishingManager.IsIdle())
				{
					// dragged back from the shore and let go: the cast goes out over the water
					Input.SetMouse(true, shore);
					GameRun.Frames(0.1f);
					Input.SetMouse(true, shore + new Vector3(0f, -200f, 0f));
					GameRun.Frames(0.2f);
					Input.SetMouse(false, shore + new Vector3(0f, -200f, 0f));
					GameRun.Frames(1.5f);
					time += 1.8f;
				}
				else if (FishingManager.bobber.bite)
				{
					Input.SetMouse(FishingManager.bobber.TensionPercent() < 0.7f, shore);
					GameRun.Frames(0.1f);
					time += 0.1f;
				}
				else if (FishingManager.fishies.Exists(f => f.state == FishBehavior.Nibbling || f.state == FishBehavior.BackingOff))
				{
					Input.SetMouse(false, shore);
					GameRun.Frames(0.5f);
					time += 0.5f;
				}
				else
				{
					Minigames.Touch(shore, 0.1f);
					GameRun.Frames(0.9f);
					time += 1f;
				}
			}
			Input.SetMouse(false, shore);
			return true;
		}

		[Fact]
		public void FishCaughtWithTheLastGoldenLureIsRecordedByTheServerWithTheLureUsedUpAndTheRodWorn()
		{
			// a new player holds the Wooden Rod, and one saved without it holds it from the next sign-in; given a golden lure
			string device = "fishing-" + Guid.NewGuid().ToString("N");
			GameRun.ToGameScreen(device);
			Assert.True(PlayerManager.keyItems.HasKeyItem((int)KeyItemTypes.WoodenRod));
			Play.FindIn(Play.Array(ProgressRun.ServerData(), "keyItemData"), "keyItemId", (int)KeyItemTypes.WoodenRod).Remove();
			Send(new DEBUG_GiveItemRequest { function = "DebugService.GiveItem", itemDefId = 81, count = 1 });
			GameRun.Launch(device);
			Assert.True(GameRun.Until(() => UI.activeScreen is ScreenGame && PlayerManager.keyItems.HasKeyItem((int)KeyItemTypes.WoodenRod)));
			Minigames.ToNode(1801);

			// the first visit explains fishing; then the golden lure is picked from the lures
			Assert.True(GameRun.Until(() => UI.activePopup is PopupFishingInstructions && GameRun.Tap("OkButton")));
			Assert.True(GameRun.Until(() => (bool)Field("_castingEnabled")));
			// the rod's next mending falls whole intervals after its last one, as the server counts them
			Assert.Equal(0, (FishingManager.NextRepairTimeStamp - FishingManager.anglerData.lastRodRepairTickUnixTimestamp)
				% DefManager.fishingDefFile.durabilityReplenishIntervalSeconds);
			// the rod mends itself on the clock (FishingManager's next mending falls anywhere in 600 s): put past the test,
			// so that the wear is there to be seen
			typeof(FishingManager).GetField("_nextRepair", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, int.MaxValue);
			GameRun.Tap(ScreenHUD.instance.lureButton.button.gameObject);
			Assert.True(GameRun.Until(() => UI.activePopup is PopupLureInventory && GameRun.Tap("CmpLureInventorySlot", 2)));
			Assert.True(GameRun.Tap("EquipButton"));
			Assert.Equal(1, FishingManager.GetCurrentLureInst().defId);
			// opened again, the lures show once each
			Assert.True(GameRun.Until(() => UI.activePopup == null));
			GameRun.Tap(ScreenHUD.instance.lureButton.button.gameObject);
			Assert.True(GameRun.Until(() => UI.activePopup is PopupLureInventory && UI.activePopup.state == UIBase.State.Active));
			Assert.Equal(2, EngineLoop.SceneObjects().Count(go => go.name == "CmpLureInventorySlot" && go.activeInHierarchy));
			Assert.True(GameRun.Tap("CloseButton"));

			// a line cast and held in comes back to the shore
			Assert.True(GameRun.Until(() => FishingManager.IsIdle()));
			Vector3 shore = Minigames.ScreenPoint(Game.player.transform.position);
			Input.SetMouse(true, shore);
			GameRun.Frames(0.1f);
			Input.SetMouse(true, shore + new Vector3(0f, -200f, 0f));
			GameRun.Frames(0.2f);
			Input.SetMouse(false, shore + new Vector3(0f, -200f, 0f));
			Assert.True(GameRun.Until(() => FishingManager.bobber.inWater));
			Input.SetMouse(true, shore);
			Assert.True(GameRun.Until(() => !(bool)Field("_lineCast"), 10f));
			Input.SetMouse(false, shore);

			Assert.True(FishUntilACatch(150f));
			FishInstance fish = ((IList)Field("_caughtFish"))[0] as FishInstance;
			Assert.Equal(0, FishingManager.GetCurrentLureInst().defId);
			float durability = FishingManager.anglerData.rodDurability;
			Assert.True(durability < FishingManager.maxRodDurability);

			// the catch is admired, by its name, then the player leaves the nook: what happened there is sent
			Assert.True(GameRun.Until(() => UI.activePopup is PopupCaughtAFish));
			Assert.Equal(fish.Def.ItemDef.LocalizedName, ((PopupCaughtAFish)UI.activePopup).FishName_UILabel.text);
			Assert.True(GameRun.Until(() => UI.activePopup is PopupCaughtAFish && GameRun.Tap("OkButton")));
			// the lure used up is held no more: the lures list the plain one only
			Assert.True(GameRun.Until(() => UI.activePopup == null));
			GameRun.Tap(ScreenHUD.instance.lureButton.button.gameObject);
			Assert.True(GameRun.Until(() => UI.activePopup is PopupLureInventory && UI.activePopup.state == UIBase.State.Active));
			Assert.Equal(1, EngineLoop.SceneObjects().Count(go => go.name == "CmpLureInventorySlot" && go.activeInHierarchy));
			Assert.True(GameRun.Tap("CloseButton"));
			Assert.True(GameRun.Until(() => UI.activePopup == null && GameRun.Tap("FishingControlButton")));
			Assert.True(GameRun.Until(() => UI.activeScreen is ScreenGame && !FishyRequest.inRequest || GameRun.Tap("ContinueButton") && false));
			// having fished, the player is not shown the instructions again
			Assert.True(PlayerManager.keyItems.HasKeyItem((int)KeyItemTypes.Fishing));

			GameRun.Launch(device);
			Assert.True(GameRun.Until(() => UI.activeScreen is ScreenGame));
			Assert.Equal(1, PlayerManager.GetItemInstance(fish.Def.itemDefId).count);
			Assert.Null(PlayerManager.GetItemInstance(81));
			Assert.Equal(fish.CalculateScore(), FishingManager.anglerData.GetNookInstance(0).score);
			// the nook's record is ranked among the anglers' there
			Assert.NotEqual(0, FishingManager.anglerData.GetNookInstance(0).rank);
			Assert.Equal(durability, FishingManager.anglerData.rodDurability, 3);
		}

		// FishingDefs' fishing score task (quest 1's first task made one, of 100): each update sets it to the nooks' best
		// scores, however many updates come.
		[Fact]
		public void FishingUpdatesSetTheFishingScoreTaskToTheNooksBestScoresWithoutAddingThemUp()
		{
			Rules.NewPlayer(Rules.DefFilesWith("QuestDefs", quests =>
			{
				JObject task = (JObject)quests["quests"][0]["allSteps"][0]["tasks"][0];
				task["type"] = (int)TaskType.FishingScore;
				task["defId"] = -1;
				task["count"] = 100;
			}));
			Rules.Settle();
			TaskInstance task = QuestManager.GetQuestInstanceById(1).currentStepTasks[0];
			string update = "{\"success\": true, \"anglerData\": {\"rodDurability\": 90, \"nookInstances\": [{\"id\": 0, \"score\": 25}]}}";
			FishingManager.ReceiveFishyResponse(update);
			Assert.Equal(25, task.progress);
			FishingManager.ReceiveFishyResponse(update);
			Assert.Equal(25, task.progress);
		}
	}
}
