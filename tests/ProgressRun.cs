using System;
using CALNEVEL;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	// What the dungeon, rush, quest, dialogue and emberprint tests do as the player: the game screen once its starting
	// popups are closed, a run started and left, the hits that bring the monsters down, and the set-ups the debug screen
	// gives (xp, items).
	public static class ProgressRun
	{
		// A new player on the game screen, its starting popups (the news, a new bundle of the shop) closed.
		public static void ToGameScreenClear()
		{
			GameRun.ToGameScreen();
			BackOnGameScreen();
		}

		// The game screen once the popups it starts with (and the ask for a rating, a quest step's reward) are closed.
		public static void BackOnGameScreen()
		{
			Assert.True(GameRun.Until(() => UI.activeScreen is ScreenGame && UI.activeScreen.state == UIBase.State.Active
				&& !Game.inStartGameLaunchSequence && UI.activePopup == null
				&& UI.activeSubscreen == null && UI.PopupRequests.Count == 0 && UI.SubScreenRequests.Count == 0
				|| Close(UI.activePopup is PopupNews, "CloseButton") || Close(UI.activeSubscreen is SubScreenNewIAPBundle, "CloseBundleButton")
				|| Close(UI.activePopup is PopupRateUs, "LaterButton")
				|| Close(UI.activePopup is PopupBonusCollected, "OkButton")));
		}

		static bool Close(bool showing, string button)
		{
			if (showing)
			{
				GameRun.Tap(button);
			}
			return false;
		}

		public static void StartAdventure()
		{
			Assert.True(GameRun.Until(() => GameRun.Tap("Adventure")));
			Assert.True(GameRun.Until(() => Game.state == GameState.Playing && Game.player.currentArea != null));
		}

		// The run ends on the battle-over screen, whose continue leads back to the game screen.
		public static void ContinueToGameScreen()
		{
			Assert.True(GameRun.Until(() => UI.activeScreen is ScreenGame || GameRun.Tap("ContinueButton") && false));
			BackOnGameScreen();
		}

		public static void QuitRun()
		{
			Assert.True(GameRun.Until(() => GameRun.Tap("Options")));
			Assert.True(GameRun.Until(() => GameRun.Tap("QuitButton")));
			ContinueToGameScreen();
		}

		// The player's hit on each monster of the road that the filter picks, strong enough to bring it down.
		public static void HitMonsters(Func<Monster, bool> which)
		{
			foreach (Monster monster in Game.ActiveMonsters.ToArray())
			{
				if (monster.IsAlive() && which(monster))
				{
					monster.TakeDamage(new DamageData { amount = 9999, source = Game.player });
				}
			}
		}

		public static void GiveXp(int xp)
		{
			bool given = false;
			ServerManager.SendRequest(new DEBUG_GiveXpRequest { function = "DebugService.GiveXp", xp = xp }, json =>
			{
				DEBUG_GiveXpResponse response = JsonUtility.FromJson<DEBUG_GiveXpResponse>(json);
				PlayerManager.AddXp(response.xp, Vector3.zero, Game.Def.AdventureMap.startingAreaId);
				PlayerManager.CurrentClassInst.AddPossibleLevelUpData(response.levelUpData);
				given = true;
			});
			Rules.Wait(() => given);
		}

		public static ItemInst GiveItems(int itemDefId, int count)
		{
			bool given = false;
			ServerManager.SendRequest(new DEBUG_GiveItemRequest { function = "DebugService.GiveItem", itemDefId = itemDefId, count = count }, json =>
			{
				DEBUG_GiveItemResponse response = JsonUtility.FromJson<DEBUG_GiveItemResponse>(json);
				response.itemInst.Initialize();
				PlayerManager.AddItems(response.itemInst);
				given = true;
			});
			Rules.Wait(() => given);
			return PlayerManager.GetItemInstance(itemDefId);
		}

		// The player as the server keeps them, and their data.
		public static JObject ServerPlayer()
		{
			return Server.store.FindPlayer("playerId", PlayerManager.PlayerId.ToString());
		}

		public static JObject ServerData()
		{
			return Loot.Data(ServerPlayer());
		}
	}
}
