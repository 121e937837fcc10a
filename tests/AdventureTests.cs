using System;
using System.Linq;
using CALNEVEL;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	// A run from the game screen: the adventure the HUD's auto mode fights through and the switch at its end, the heart boss of area 7, an equipped
	// ability and potion used in battle, gear equipped and sold from the inventory, death with its revive offer; and the
	// rules those rest on (droplets, the run's sync with the server, revive costs, potion capacity, ability AP, auto mode).
	[Collection("Game")]
	public class AdventureTests : IDisposable
	{
		// real seconds for what takes a minute of the game's time (the frames run slower on a busy machine)
		const float LONG = 120f;

		public void Dispose()
		{
			// a new process starts with auto mode off
			Game.autoModeEnabled = false;
			Rules.Finish();
		}

		static int ServerItemCount(int itemDefId)
		{
			JObject item = Play.FindIn(Play.Array(ProgressRun.ServerData(), "itemData"), "itemDefId", itemDefId);
			return item != null ? (int)item["count"] : 0;
		}

		// Three potions given, then equipped from the inventory in the first item slot
		static ItemInst EquipPotions()
		{
			ProgressRun.ToGameScreenClear();
			ItemInst potions = ProgressRun.GiveItems(0, 3);
			Assert.True(GameRun.Until(() => GameRun.Tap("CharTab")));
			Assert.True(GameRun.Until(() => InnerScreenInventory.instance != null && GameRun.Tap("ItemTab")));
			CmpInventoryItem item = null;
			Assert.True(GameRun.Until(() => (item = InnerScreenInventory.instance.GetComponentForInventoryItem(potions)) != null));
			GameRun.Tap(item.EquipButton_T.gameObject);
			Assert.True(GameRun.Until(() => UI.activePopup is PopupEquipSlots && GameRun.Tap("Slot0")));
			return potions;
		}

		static long ServerSlot(EquipSlotType type, int index)
		{
			JObject slot = Play.Array(Loot.CurrentClass(ProgressRun.ServerData()), "equipSlots").Children<JObject>()
				.FirstOrDefault(s => (int)s["slotType"] == (int)type && (int)s["slotIndex"] == index);
			return slot != null ? (long)slot["instanceId"] : -1;
		}

		static GearInstance GiveGear(int gearDefId, int rarity)
		{
			GearInstance gear = null;
			ServerManager.SendRequest(new DEBUG_GiveGearRequest { function = "DebugService.GiveGear", gearDefId = gearDefId, rarity = rarity, level = 1 }, json =>
			{
				DEBUG_GiveGearResponse response = JsonUtility.FromJson<DEBUG_GiveGearResponse>(json);
				response.gearInst.Initialize();
				PlayerManager.AddGearInstance(response.gearInst);
				gear = response.gearInst;
			});
			Rules.Wait(() => gear != null);
			return gear;
		}

		// Nothing swung: the monsters of the road wear the player down to the outpost, those at the start of area 7 finish them.
		static ScreenHUD WalkToDeath()
		{
			ProgressRun.StartAdventure();
			Assert.True(GameRun.Until(() => ScreenHUD.instance.showingReviveUI || Game.player.InOutpost && Game.player.reachedOutpostCenter, LONG));
			if (!ScreenHUD.instance.showingReviveUI)
			{
				Game.WarpToNode(Map.CurrentMap.GetMapNode(701));
			}
			Assert.True(GameRun.Until(() => ScreenHUD.instance.showingReviveUI, LONG));
			Assert.False(Game.player.IsAlive());
			return ScreenHUD.instance;
		}

		[Fact]
		public void AutoModeFightsThroughTheRoadAndTheRunsXpGoldAndItemsReachTheServer()
		{
			ProgressRun.ToGameScreenClear();
			// the first run of a start (the intro's was that of the last start)
			GameRun.Relaunch();
			ProgressRun.BackOnGameScreen();
			ProgressRun.StartAdventure();
			// a Goblin Archer ahead shoots the player from afar: a dart hits, the next, met by a touch on the left half of
			// the screen, is blocked by the guard
			ActorFactory.CreateMonster(Game.Def.MonsterDefs.GetDefOfId(2), 1, 0, Game.player.transform.position + Vector3.up * 4f);
			foreach (bool guard in new[] { false, true })
			{
				EnemyProjectile dart = null;
				Assert.True(GameRun.Until(() => (dart = EnemyProjectileManager.currentProjectiles.Find(p => !p.dead
					&& Vector2.Distance(p.transform.position, Game.player.CenterPos) is > 0.8f and < 1.6f)) != null, LONG));
				float hp = Game.player.GetCurrentHP();
				if (guard)
				{
					Minigames.Touch(new Vector3(300f, 1000f, 0f), 0.05f);
				}
				Assert.True(GameRun.Until(() => dart.dead, 5f));
				Assert.Equal(guard, Game.player.GetCurrentHP() == hp);
			}
			Assert.True(GameRun.Tap("AutorunToggle"));
			Assert.True(Game.autoModeEnabled);

			Assert.True(GameRun.Until(() => Game.currentStats.kills >= 3, LONG));
			// the HUD shows the distance run
			Assert.InRange(int.Parse(ScreenHUD.instance.CurrentDistance_UILabel.text), (int)Game.currentStats.distance - 1, (int)Game.currentStats.distance);

			// the switch at the road's end (node 506): stepped on in the middle lane it is the wrong one and pays nothing;
			// from the right lane, taken with a swipe on node 505, it is the right one and pays gold
			MapNodeDef end = Map.CurrentMap.GetMapNode(506);
			Game.WarpToNode(end);
			int gold = Game.currentStats.goldEarned;
			Assert.True(GameRun.Until(() => end.switches[0].wrongChoice));
			GameRun.Frames(2f);
			Assert.Equal(gold, Game.currentStats.goldEarned);
			Game.WarpToNode(Map.CurrentMap.GetMapNode(505));
			Vector3 middle = new Vector3(Screen.width / 2, Screen.height / 2, 0f);
			Input.SetMouse(true, middle);
			GameRun.Frames(0.1f);
			Input.SetMouse(true, middle + new Vector3(300f, 0f, 0f));
			GameRun.Frames(0.1f);
			Input.SetMouse(false, middle + new Vector3(300f, 0f, 0f));
			Assert.True(GameRun.Until(() => end.switches[0].correctChoice, LONG));
			Assert.True(GameRun.Until(() => Game.currentStats.goldEarned > gold));
			GameStats stats = Game.currentStats;
			Assert.True(stats.xpEarned > 0);
			// the kills count towards the achievements of the monsters' kind
			Assert.True(PlayerManager.playerAchievements.GetAchieve(Achieve.FamiliarFaces).progress > 0);
			Assert.True(GameRun.Until(() => GameRun.Tap("Options")));
			Assert.True(GameRun.Until(() => GameRun.Tap("QuitButton")));
			Assert.True(GameRun.Until(() => UI.activeScreen is ScreenBattleOver));
			ProgressRun.ContinueToGameScreen();
			Rules.Settle();

			Assert.Equal(stats.kills, ScreenBattleOver.contents.kills);
			Assert.Equal(100 + stats.goldEarned, PlayerManager.Gold);
			JObject data = ProgressRun.ServerData();
			JObject classInst = Loot.CurrentClass(data);
			Assert.Equal(PlayerManager.Gold, (long)data["gold"]);
			Assert.Equal(PlayerManager.CurrentClassInst.level, (int)classInst["level"]);
			Assert.Equal(PlayerManager.CurrentClassInst.currentXp, (float)classInst["currentXp"], 3);
			// the items picked up went into the inventory once, as the server has them
			foreach (ItemInst item in PlayerManager.GetAllItemInstances())
			{
				Assert.Equal(ServerItemCount(item.itemDefId), item.count);
			}
		}

		[Fact]
		public void HeartBossFallsToTheHitsOnItsRootsAndLeavesItsReward()
		{
			ProgressRun.ToGameScreenClear();
			ProgressRun.StartAdventure();
			Assert.True(GameRun.Tap("AutorunToggle"));
			Game.WarpToNode(Map.CurrentMap.GetMapNode(702));
			HeartBoss boss = null;
			Assert.True(GameRun.Until(() => (boss = Game.currentBoss as HeartBoss) != null && boss.playedIntro));
			Monster monster = boss.monster;
			Assert.Equal(3, monster.monsterDef.id);
			int kills = Game.currentStats.kills;
			float xp = Game.currentStats.xpEarned;
			int loot = Game.currentStats.collectedLoot.Count;

			// the autorun strikes the roots and brings down the waves the boss calls, which come to the player standing
			Assert.True(GameRun.Until(() => boss.died, LONG));
			Assert.Equal(0f, monster.CurHP);
			Assert.True(boss.root1.curHeath < boss.root1.curDef.health || boss.root2.curHeath < boss.root2.curDef.health);
			// the boss's kill counts, with those of the waves it called
			Assert.True(Game.currentStats.kills > kills);
			Assert.True(Game.currentStats.xpEarned > xp);
			// the boss tables always drop something; it flies to the player, and the ending plays out
			Assert.True(GameRun.Until(() => Game.currentStats.collectedLoot.Count > loot && Game.currentBoss == null, LONG));
			Assert.True(PlayerManager.playerAchievements.GetAchieve(Achieve.Hero).progress > 0);
			// a gear drop (a sword, helmets) lands with its look of the gear's kind and flies to the player
			foreach (int gearDefId in new[] { 2, 30, 31 })
			{
				GearInstance gear = GiveGear(gearDefId, (int)Rarity.Magical);
				Game.CreateGearDroplet(Game.player.CenterPos + Vector2.up, gear, Game.player.currentArea.id);
				Assert.True(GameRun.Until(() => Game.currentStats.collectedLoot.Contains(gear), LONG));
			}

			// and a super mystery chest, which the chests icon of the game screen opens
			MysteryChestInst chest = Assert.Single(PlayerManager.GetAllMysteryChests());
			ProgressRun.QuitRun();
			long gold = PlayerManager.Gold;
			Assert.True(GameRun.Tap("ButtonChestsIcon"));
			Assert.True(GameRun.Until(() => UI.activeSubscreen is SubScreenMysteryChestBonus && GameRun.Tap("OpenChestButton")));
			Assert.True(GameRun.Until(() => PlayerManager.Gold >= gold + chest.guaranteedGold));
			Rules.Settle();
			Assert.Empty(PlayerManager.GetAllMysteryChests());
			JObject data = ProgressRun.ServerData();
			Assert.Empty(Play.Array(data, "mysteryChests"));
			Assert.Equal(PlayerManager.Gold, (long)data["gold"]);
		}

		[Fact]
		public void EquippedAbilityCostsItsApCoolsDownAndHitsTheMonstersInFront()
		{
			ProgressRun.ToGameScreenClear();
			// a save given Enchant (3) in the second ability slot
			JObject classInst = Loot.CurrentClass(ProgressRun.ServerData());
			Play.Array(classInst, "abilities").Add(new JObject { ["abilityDefId"] = 3, ["level"] = 1, ["xp"] = 0 });
			Play.Array(classInst, "equipSlots").Add(new JObject { ["slotType"] = (int)EquipSlotType.Ability, ["slotIndex"] = 1, ["instanceId"] = 3 });
			GameRun.Relaunch();
			ProgressRun.BackOnGameScreen();
			// the class starts with the ability of its skill tree's first node; the player equips it on the player screen
			Assert.True(GameRun.Until(() => GameRun.Tap("PlayerTab")));
			CmpInventoryItem item = null;
			Assert.True(GameRun.Until(() => InnerScreenPlayer.instance != null
				&& (item = InnerScreenPlayer.instance.cmpInventoryItems.Find(c => c.ability != null && c.ability.def.id == 0)) != null));
			GameRun.Tap(item.EquipButton_T.gameObject);
			Assert.True(GameRun.Until(() => UI.activePopup is PopupEquipSlots && GameRun.Tap("Slot0")));
			Rules.Settle();
			Assert.Equal(0, ServerSlot(EquipSlotType.Ability, 0));
			Assert.True(GameRun.Until(() => UI.activePopup == null && GameRun.Tap("BattleTab")));
			ProgressRun.StartAdventure();

			CmpHudButton button = ScreenHUD.instance.abilityButtons[0];
			BattleAbility ability = button.ability;
			Assert.Equal(0, ability.AbilityDef.id);
			Assert.True(GameRun.Until(() => ActorFactory.HasMonstersInRadius(Game.player.ColliderCenter, 0.8f), LONG));
			float ap = Game.player.GetCurrentAP();
			float dealt = Game.currentStats.damageDealt;
			GameRun.Tap(button.button.gameObject);
			Assert.Equal(ap - ability.AbilityDef.abilityPoints, Game.player.GetCurrentAP(), 3);
			Assert.False(ability.CanUse());
			Assert.True(GameRun.Until(() => Game.currentStats.damageDealt > dealt, 5f));

			// touched again while it cools down, it does nothing
			Assert.True(ability.currentCooldownTime > 0);
			ap = Game.player.GetCurrentAP();
			GameRun.Tap(button.button.gameObject);
			Assert.Equal(ap, Game.player.GetCurrentAP());

			// Enchant ends as its clip plays out, and is used again once cooled down
			CmpHudButton enchant = ScreenHUD.instance.abilityButtons[1];
			Assert.Equal(3, enchant.ability.AbilityDef.id);
			for (int i = 0; i < 2; i++)
			{
				Assert.True(GameRun.Until(() => enchant.ability.CanUse() && !Game.player.IsUsingAbility() && Game.player.CanCancelAnimation("ability"), LONG));
				GameRun.Tap(enchant.button.gameObject);
				Assert.True(Game.player.HasStatusEffect(StatusEffectType.Enchant));
				Assert.True(enchant.ability.currentCooldownTime > 0);
			}
			Assert.True(GameRun.Until(() => !Game.player.IsUsingAbility(), 5f));

			// the super's skill comes with level 3 from the skill tree and unlocks the super, nearly charged
			Assert.Null(Game.player.superAbility);
			ProgressRun.GiveXp(100 + 150);
			Assert.NotNull(Play.FindIn(Play.Array(Loot.CurrentClass(ProgressRun.ServerData()), "skills"), "skillDefId", 3));
			// a super droplet tops it up
			Game.CreateDroplet(Game.player.CenterPos + Vector2.up, LootItemTypes.smDropletSuper, Game.player.currentArea.id);
			Assert.True(GameRun.Until(() => Game.player.CanUseSuper(), LONG));
			// touched on the HUD it turns the player into the super, which a touch on the screen uses, and it runs out
			Assert.True(GameRun.Until(() => Game.player.CanCancelAnimation("super")));
			GameRun.Tap(ScreenHUD.instance.superButton.button.gameObject);
			Assert.True(GameRun.Until(() => Game.player.IsSuperActive(), 10f));
			Minigames.Touch(new Vector3(800f, 1000f, 0f), 0.1f);
			Assert.True(GameRun.Until(() => ProjectileManager.currentProjectiles.Count > 0, 5f));
			Assert.True(GameRun.Until(() => Game.player.IsSuperNotActive(), LONG));
		}

		[Fact]
		public void PotionOfTheItemSlotHealsAndTheOneUsedIsTakenOffOnTheServer()
		{
			ItemInst potions = EquipPotions();
			Assert.True(GameRun.Until(() => UI.activePopup == null && GameRun.Tap("BattleTab")));
			ProgressRun.StartAdventure();

			CmpHudButton button = ScreenHUD.instance.itemButtons[0];
			Assert.Equal("x3", button.label.text);
			Assert.True(GameRun.Until(() => Game.player.GetCurrentHP() < 50, LONG));
			float hp = Game.player.GetCurrentHP();
			GameRun.Tap(button.button.gameObject);
			// potion 0 heals 50
			Assert.Equal(hp + 50, Game.player.GetCurrentHP(), 3);
			Assert.Equal(2, potions.count);
			GameRun.Frames(0.1f);
			Assert.Equal("x2", button.label.text);
			// on its cooldown the next touch uses none
			GameRun.Tap(button.button.gameObject);
			Assert.Equal(2, potions.count);

			ProgressRun.QuitRun();
			Rules.Settle();
			Assert.Equal(2, ServerItemCount(0));
		}

		// Buy more, on the inventory's equipped potion: one more for its 25 gold; one the server refuses (its gold spent
		// meanwhile) gives the item's buttons back
		[Fact]
		public void EquippedPotionIsBoughtOnceMoreAndARefusedPurchaseGivesItsButtonsBack()
		{
			ItemInst potions = EquipPotions();
			CmpInventoryItem item = null;
			long gold = PlayerManager.Gold;
			int count = potions.count;
			Assert.True(GameRun.Until(() => UI.activePopup == null && (item = InnerScreenInventory.instance.GetComponentForInventoryItem(potions)).ItemBuyMoreButton_T.gameObject.activeInHierarchy));
			GameRun.Tap(item.ItemBuyMoreButton_T.gameObject);
			Assert.True(GameRun.Until(() => PlayerManager.GetItemInstance(0).count == count + 1));
			Assert.Equal(gold - 25, PlayerManager.Gold);
			Assert.Equal(count + 1, ServerItemCount(0));

			ProgressRun.ServerData()["gold"] = 0;
			Assert.True(GameRun.Until(() => (item = InnerScreenInventory.instance.GetComponentForInventoryItem(potions)).ItemBuyMoreButton_T.gameObject.activeInHierarchy));
			GameRun.Tap(item.ItemBuyMoreButton_T.gameObject);
			Assert.True(potions.activeServerRequest);
			Assert.True(GameRun.Until(() => !potions.activeServerRequest, 10f));
			item = InnerScreenInventory.instance.GetComponentForInventoryItem(potions);
			Assert.True(GameRun.Until(() => item.ItemBuyMoreButton_T.gameObject.activeSelf && !item.Spinner_T.gameObject.activeSelf));
			Assert.Equal(count + 1, PlayerManager.GetItemInstance(0).count);
		}

		[Fact]
		public void EquippedGearRaisesTheStatsAndSoldGearPaysItsPrice()
		{
			ProgressRun.ToGameScreenClear();
			GearInstance oldSword = Game.player.WeaponInst;
			// rare: stronger than the basic starting sword whatever the rolls
			GearInstance sword = GiveGear(2, (int)Rarity.Rare);
			float damage = Game.player.GetCurrentPlayerAttributes().GetAttributeValue(Attrib.Damage);
			Assert.True(GameRun.Until(() => GameRun.Tap("CharTab")));
			Assert.True(GameRun.Until(() => InnerScreenInventory.instance != null && InnerScreenInventory.instance.GetComponentForInventoryItem(sword) != null));
			GameRun.Tap(InnerScreenInventory.instance.GetComponentForInventoryItem(sword).EquipButton_T.gameObject);
			Rules.Settle();
			Assert.Same(sword, Game.player.WeaponInst);
			Assert.True(Game.player.GetCurrentPlayerAttributes().GetAttributeValue(Attrib.Damage) > damage);
			Assert.Equal(sword.id, ServerSlot(EquipSlotType.Weapon, 0));

			// upgraded, the gear and the player have the stats a new login computes
			float swordDamage = sword.attributes.GetAttributeValue(Attrib.Damage);
			GameRun.Tap(InnerScreenInventory.instance.GetComponentForInventoryItem(sword).UpgradeButton_T.gameObject);
			Rules.Settle();
			Assert.Equal(1, sword.upgradeLevel);
			Assert.Equal(1, (int)Play.FindIn(Play.Array(ProgressRun.ServerData(), "gear"), "id", sword.id)["upgradeLevel"]);
			Assert.True(sword.attributes.GetAttributeValue(Attrib.Damage) > swordDamage);
			Assert.Equal(Game.player.GetCurrentPlayerAttributes().GetAttributeValue(Attrib.Damage), Game.player.GetAttributeValue(Attrib.Damage), 3);

			long gold = PlayerManager.Gold;
			int price = oldSword.GetGoldSellCost();
			GameRun.Tap(InnerScreenInventory.instance.GetComponentForInventoryItem(oldSword).GearSellButton_TinyButton.gameObject);
			Assert.True(GameRun.Until(() => UI.activePopup is PopupConfirm && GameRun.Tap("YesButton")));
			Rules.Settle();
			Assert.Equal(gold + price, PlayerManager.Gold);
			Assert.Null(PlayerManager.GetGearById(oldSword.id));
			JObject data = ProgressRun.ServerData();
			Assert.Equal(gold + price, (long)data["gold"]);
			Assert.Null(Play.FindIn(Play.Array(data, "gear"), "id", oldSword.id));

			// an accessory's DEX adds to the player's own
			GearInstance ring = GiveGear(40, (int)Rarity.Basic);
			float dexterity = Game.player.GetCurrentPlayerAttributes().GetAttributeValue(Attrib.Dexterity);
			Assert.True(GameRun.Until(() => GameRun.Tap("AccessoryTab") && InnerScreenInventory.instance.GetComponentForInventoryItem(ring) != null));
			GameRun.Tap(InnerScreenInventory.instance.GetComponentForInventoryItem(ring).EquipButton_T.gameObject);
			Assert.True(GameRun.Until(() => UI.activePopup is PopupEquipSlots && GameRun.Tap("Slot0")));
			Rules.Settle();
			Assert.Equal(dexterity + ring.attributes.GetAttributeValue(Attrib.Dexterity), Game.player.GetCurrentPlayerAttributes().GetAttributeValue(Attrib.Dexterity), 3);
		}

		[Fact]
		public void GearFoundWithAFullInventoryWaitsForTheLootTransfer()
		{
			// the new bundle shown and closed at the start is not offered again on the way back (it would close the transfer)
			ProgressRun.ToGameScreenClear();
			while (PlayerManager.HasEnoughRoomForNewGear(1))
			{
				GiveGear(2, (int)Rarity.Basic);
			}
			ProgressRun.StartAdventure();
			// a monster's table dropping axe 3, picked up at once
			Game.CheckServerForSpecificDrop(Game.player.CenterPos, new Item { useSpecificType = true, specificType = LootItemSpecificType.Gear, specificId = 3 }, true);
			Rules.Settle();
			GearInstance found = Assert.Single(Game.currentStats.collectedLoot.OfType<GearInstance>());
			Assert.True(GameRun.Until(() => GameRun.Tap("Options")));
			Assert.True(GameRun.Until(() => GameRun.Tap("QuitButton")));
			SubScreenItemTransfer transfer = null;
			Assert.True(GameRun.Until(() => (transfer = UI.activeSubscreen as SubScreenItemTransfer) != null || GameRun.Tap("ContinueButton") && false));
			Assert.Same(found, Assert.Single(transfer.unclaimedLoot));
			// the game screen behind it opens with the news
			Assert.True(GameRun.Until(() => UI.activeScreen is ScreenGame && UI.activePopup == null && UI.PopupRequests.Count == 0
				|| UI.activePopup is PopupNews && GameRun.Tap("CloseButton") && false));

			// into the full inventory it is refused; a sword sold from the inventory makes room for it
			GameRun.Tap(transfer.foundSlotData.totalInvSlots[0].gameObject);
			Assert.True(GameRun.Tap("Take"));
			Assert.Empty(transfer.claimedGear);
			Assert.True(GameRun.Until(() => UI.activePopup is PopupConfirm && GameRun.Tap("YesButton")));
			Assert.True(GameRun.Until(() => UI.activePopup == null));
			GameRun.Tap(transfer.invSlotData.totalInvSlots.Find(slot => slot.data is GearInstance gear && gear.gearDefId == 2).gameObject);
			// the sell button takes the selection on the next frame
			GameRun.Frames(0.1f);
			Assert.True(GameRun.Tap("InvSell"));
			Assert.True(GameRun.Until(() => UI.activePopup is PopupConfirm && GameRun.Tap("YesButton")));
			Assert.True(GameRun.Until(() => !PlayerManager.HasEnoughRoomForNewGear(2) && PlayerManager.HasEnoughRoomForNewGear(1)));
			GameRun.Tap(transfer.foundSlotData.totalInvSlots[0].gameObject);
			Assert.True(GameRun.Tap("Take"));
			Assert.True(GameRun.Until(() => UI.activeSubscreen == null));
			Rules.Settle();
			Assert.NotNull(PlayerManager.GetGearById(found.id));
			Assert.NotNull(Play.FindIn(Play.Array(ProgressRun.ServerData(), "gear"), "id", found.id));
			Assert.Empty(Play.Array(ProgressRun.ServerPlayer(), Loot.BATTLE_GEAR));
		}

		[Fact]
		public void GemsBringTheFallenPlayerBackToFullHealth()
		{
			ProgressRun.ToGameScreenClear();
			ScreenHUD hud = WalkToDeath();
			long gems = PlayerManager.Gems;
			int cost = Game.GetCurrentGemReviveCost();
			// the revive buttons take their callbacks a moment after the offer shows
			Assert.True(GameRun.Until(() => hud.revived || GameRun.Tap("GemCostButton") && false));
			Assert.True(GameRun.Until(() => Game.player.IsAlive() && Game.player.GetCurrentHP() == Game.player.GetMaxHP()));
			Assert.Equal(GameState.Playing, Game.state);
			Assert.Equal(gems - cost, PlayerManager.Gems);
			Assert.Equal(gems - cost, (long)ProgressRun.ServerData()["gems"]);
			Assert.Equal(cost + DefManager.globalPlayerDataFile.reviveGemGrowth, Game.GetCurrentGemReviveCost());
		}

		[Fact]
		public void RunEndedAtAPortalTakesItsChoiceAwaySoTheNextRunCantWarpFromTheStart()
		{
			ProgressRun.ToGameScreenClear();
			ProgressRun.StartAdventure();
			Game.WarpToNode(Map.CurrentMap.GetMapNode(505));
			// a monster fells the player who stops at the portal
			Assert.True(GameRun.Until(() => Game.player.inStopWalkingCR, LONG));
			Monster monster = ActorFactory.CreateMonster(Game.Def.MonsterDefs.GetDefOfId(1), 1, 0, Game.player.transform.position + Vector3.up * 4f);
			Game.player.TakeDamage(new DamageData { amount = 99999, damageType = DamageType.Physical, source = monster });
			Assert.True(GameRun.Until(() => ScreenHUD.instance.showingReviveUI && GameRun.Tap("SkipButton")));
			Assert.True(GameRun.Until(() => UI.activeScreen is ScreenBattleOver && UI.activeScreen.state == UIBase.State.Active));
			GameRun.Tap(((ScreenBattleOver)UI.activeScreen).ContinueButton_TinyButton.gameObject);
			ProgressRun.BackOnGameScreen();

			ProgressRun.StartAdventure();
			Assert.False(GameRun.Until(() => GameRun.Tap("EnterButton"), 5f));
		}

		[Fact]
		public void WithNoAdEverReadyLeavingAfterDeathEndsTheRun()
		{
			ProgressRun.ToGameScreenClear();
			ScreenHUD hud = WalkToDeath();
			GameRun.Frames(1f);
			// no ad to watch: its button isn't offered
			Assert.False(GameRun.Tap("WatchAdButton"));
			GameRun.Frames(0.5f);
			Assert.True(hud.showingReviveUI);
			Assert.False(hud.revived);

			Assert.True(GameRun.Tap("SkipButton"));
			Assert.True(GameRun.Until(() => UI.activeScreen is ScreenBattleOver));
			Assert.Equal(20, PlayerManager.Gems);
			Rules.Settle();
			Assert.Equal(PlayerManager.CurrentClassInst.currentXp, (float)Loot.CurrentClass(ProgressRun.ServerData())["currentXp"], 3);
			ProgressRun.ContinueToGameScreen();
		}

		[Fact]
		public void GoldDropletPaysItsGoldAndHealsNothing()
		{
			Player player = Rules.NewFighter();
			player.GetAttributes().SetBaseValue(Attrib.CurrentHealth, 50f);
			Game.CreateDroplet(player.CenterPos, LootItemTypes.goldDroplet, -1).HandlePlayerGotDroplet(player);
			Assert.Equal(105, PlayerManager.Gold);
			Assert.Equal(5, Game.currentStats.goldEarned);
			Assert.Equal(50f, player.GetCurrentHP());
		}

		[Fact]
		public void RunSyncKeepsTheHigherXpTheGoldCarriedAndTakesOffTheItemsUsed()
		{
			Player player = Rules.NewFighter();
			ProgressRun.GiveItems(0, 3);
			CharacterClassInst classInst = PlayerManager.CurrentClassInst;
			classInst.currentXp = 40f;
			PlayerManager.ModifyGold(7);
			player.UseItem(0);
			Game.SyncCurrrentBattleState(null);
			Rules.Settle();
			Assert.Equal(40f, (float)Loot.CurrentClass(ProgressRun.ServerData())["currentXp"]);
			Assert.Equal(107, (long)ProgressRun.ServerData()["gold"]);
			Assert.Equal(2, ServerItemCount(0));

			// a sync telling of less xp than the server has does not take it back; the items used were told once
			classInst.currentXp = 10f;
			Game.SyncCurrrentBattleState(null);
			Rules.Settle();
			Assert.Equal(40f, (float)Loot.CurrentClass(ProgressRun.ServerData())["currentXp"]);
			Assert.Equal(2, ServerItemCount(0));
		}

		static UseReviveGemsResponse ReviveWithGems(int gemCost)
		{
			UseReviveGemsResponse response = null;
			ServerManager.SendRequest(new UseReviveGemsRequest { function = "PlayerService.UseReviveGems", gemCost = gemCost },
				json => response = JsonUtility.FromJson<UseReviveGemsResponse>(json));
			Rules.Wait(() => response != null);
			return response;
		}

		[Fact]
		public void GemReviveTakesOnlyACostOfTheReviveSeriesThatThePlayerCanPay()
		{
			Rules.NewPlayer();
			// 10 gems, 5 more for each revive paid; a new player has 20
			Assert.False(ReviveWithGems(12).success);
			Assert.Equal(20, (long)ProgressRun.ServerData()["gems"]);
			UseReviveGemsResponse paid = ReviveWithGems(10);
			Assert.True(paid.success);
			Assert.Equal(10, paid.newGemBalance);
			Assert.False(ReviveWithGems(15).success);
			Assert.Equal(10, (long)ProgressRun.ServerData()["gems"]);
		}

		[Fact]
		public void PotionsTakenIntoBattleAreThoseOfAnItemSlotUpToThePotionCapacity()
		{
			Rules.NewPlayer();
			CharacterClassInst classInst = PlayerManager.CurrentClassInst;
			PlayerManager.AddItems(new ItemInst { itemDefId = 0, count = 8 });
			ItemInst potions = PlayerManager.GetItemInstance(0);
			potions.RefreshEquipCount(classInst);
			Assert.Equal(0, potions.equippedCount);
			classInst.Equip(EquipSlotType.Item, 0, 0);
			potions.RefreshEquipCount(classInst);
			Assert.Equal(Game.def.potionCapacity, potions.equippedCount);
			Assert.True(Game.def.potionCapacity < 8);
		}

		[Fact]
		public void AbilityCannotBeUsedWithLessApThanItCosts()
		{
			Player player = Rules.NewFighter();
			CharacterClassInst classInst = PlayerManager.CurrentClassInst;
			Assert.NotNull(classInst.GetAbilityInstance(0));
			classInst.Equip(EquipSlotType.Ability, 0, 0);
			classInst.CreateBattleAbilities();
			BattleAbility ability = player.GetBattleAbility(0);
			Assert.True(ability.CanUse());
			player.GetAttributes().SetBaseValue(Attrib.CurrentAP, ability.AbilityDef.abilityPoints - 1);
			Assert.False(ability.CanUse());
		}

		[Fact]
		public void AutoModeSwingsOnlyWithAMonsterInReach()
		{
			Player player = Rules.NewFighter();
			Game.autoModeEnabled = true;
			// the first look at it loads the auto mode and sets it on the player
			Assert.True(Game.autoModeEnabled);
			int swing = player.weaponSwingId;
			Game.autoMode.Tick(0.5f);
			Assert.Equal(swing, player.weaponSwingId);
			ActorFactory.CreateMonster(Game.Def.MonsterDefs.GetDefOfId(1), 1, 0, player.CenterPos, null, true);
			ActorFactory.UpdateActiveMonstersOnScreen();
			Game.autoMode.Tick(0.5f);
			Assert.Equal(swing + 1, player.weaponSwingId);
		}
	}
}
