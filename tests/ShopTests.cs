using System;
using CALNEVEL;
using GameServer;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Spending at the game screen: merchant 1, the blacksmith, the shop tab, upgrades, Rydian's trades, gold bought with gems
	// and the display name. A new player has 100 gold and 20 gems; what a job needs more is given as the game's debug screen
	// gives it.
	[Collection("Game")]
	public class ShopTests : IDisposable
	{
		public void Dispose()
		{
			Rules.Finish();
		}

		static void Send(AuthenticatedServerRequest request, Action<string> onAnswer)
		{
			bool answered = false;
			ServerManager.SendRequest(request, json =>
			{
				onAnswer(json);
				answered = true;
			});
			Rules.Wait(() => answered);
		}

		// As ScreenDebug gives gold.
		static void GiveGold(int gold)
		{
			Send(new DEBUG_ModifyCurrencyRequest { function = "DebugService.ModifyCurrency", goldToAdd = gold }, json =>
			{
				DEBUG_ModifyCurrencyResponse response = JsonUtility.FromJson<DEBUG_ModifyCurrencyResponse>(json);
				PlayerManager.SetGoldAndGemsFromServer(response.serverGoldBalance, response.serverGemBalance, true);
			});
		}

		static bool Shown(UIBase ui)
		{
			return ui != null && ui.state == UIBase.State.Active;
		}

		// Merchant 1 as its clickable at the outpost opens it, with the Items tab's slot of an item def selected.
		static ScreenShop OpenMerchant()
		{
			UI.ShowMerchant(1);
			Assert.True(GameRun.Until(() => Shown(UI.activeScreen as ScreenShop)));
			return (ScreenShop)UI.activeScreen;
		}

		static void SelectItem(ScreenShop shop, int itemDefId)
		{
			Assert.True(GameRun.Tap("Tab_Items"));
			CmpInventorySlot slot = shop.invSlotData.totalInvSlots.Find(s => s.data is ItemInst && ((ItemInst)s.data).itemDefId == itemDefId);
			GameRun.Tap(slot.gameObject);
			Assert.Same(slot.data, shop.cmpBuySell.item);
		}

		static long MerchantGold
		{
			get { return ScreenShop.content.merchantResponse.merchantData.merchantGold; }
		}

		// A touch on the shop tab's item of that name (the last shown, past the free chest's slot).
		static bool TapShopItem(string name)
		{
			GameObject found = null;
			foreach (GameObject go in EngineLoop.SceneObjects())
			{
				if (go.name == "NameLabel" && go.activeInHierarchy && go.GetComponent<UILabel>().text == name)
				{
					found = go;
				}
			}
			if (found != null)
			{
				GameRun.Tap(found.transform.parent.Find("BgBacking").gameObject);
			}
			return found != null;
		}

		// A tool as a battle drop finds it: the server's drop, then the tool picked up.
		static ToolInst FindTool(int toolDefId)
		{
			Send(new CheckForSpecificDropRequest { function = "BattleService.CheckForSpecificDrop", specificType = LootItemSpecificType.Tool, specificId = toolDefId },
				json => Assert.True(JsonUtility.FromJson<CheckForSpecificDropResponse>(json).success));
			PlayerManager.AddToolInstance(new ToolInst { toolDefId = toolDefId, level = 1, isNew = true, equippedModDefId = DefManager.GetToolDef(toolDefId).DefaultModDefId });
			return PlayerManager.GetToolInst(toolDefId);
		}

		[Fact]
		public void MerchantSellsAPotionAndBuysItBackForItsSellRate()
		{
			ProgressRun.ToGameScreenClear();
			// gold picked up on the road, which reaches the server with the run's next sync
			PlayerManager.ModifyGold(25);
			ScreenShop shop = OpenMerchant();
			long purse = MerchantGold;

			SelectItem(shop, 0);
			Assert.True(GameRun.Tap("BuySell"));
			Assert.True(GameRun.Until(() => PlayerManager.HasItemCount(0, 1)));
			Assert.Equal(125 - 25, PlayerManager.Gold);
			Assert.Equal(PlayerManager.Gold, (long)ProgressRun.ServerData()["gold"]);
			Assert.Equal(purse + 25, MerchantGold);

			// GlobalGearValues' sellRate: 25% of the potion's 25 gold
			Assert.True(GameRun.Tap("Sell"));
			SelectItem(shop, 0);
			Assert.Equal("Sell now", shop.cmpBuySell.BuySellNowLbl_UILabel.text);
			Assert.True(GameRun.Until(() => GameRun.Tap("BuySell")));
			Assert.True(GameRun.Until(() => PlayerManager.GetItemInstance(0) == null));
			Assert.Equal(100 + 6, PlayerManager.Gold);
			Assert.Equal(purse + 25 - 6, MerchantGold);

			Assert.True(GameRun.Until(() => GameRun.Tap("Exit")));
			Assert.True(GameRun.Until(() => Shown(UI.activeScreen as ScreenGame)));
		}

		[Fact]
		public void MerchantSellsTheRenownStone()
		{
			ProgressRun.ToGameScreenClear();
			ScreenShop shop = OpenMerchant();
			Assert.True(GameRun.Tap("Tab_Other"));
			long purse = ScreenShop.content.merchantResponse.merchantData.merchantGold;
			CmpInventorySlot slot = shop.invSlotData.totalInvSlots.Find(s => s.data is KeyItemInst && ((KeyItemInst)s.data).keyItemId == KeyItemDefId.RenownedStone);
			GameRun.Tap(slot.gameObject);
			Assert.True(GameRun.Tap("BuySell"));
			Assert.True(GameRun.Until(() => PlayerManager.keyItems.HasKeyItem(KeyItemDefId.RenownedStone)));
			Assert.Equal(100 - 50, PlayerManager.Gold);
			Assert.Equal(PlayerManager.Gold, (long)ProgressRun.ServerData()["gold"]);
			// the price goes into the merchant's purse
			Assert.Equal(purse + 50, ScreenShop.content.merchantResponse.merchantData.merchantGold);
		}

		[Fact]
		public void MerchantTakesOnlyWhatThePlayerHasAndPaysWithinTheWallet()
		{
			Rules.NewPlayer();
			ProgressRun.GiveItems(0, 1);
			SyncMerchantResponse response = null;
			Action<string> read = json => response = JsonUtility.FromJson<SyncMerchantResponse>(json);
			Send(new OpenMerchantRequest { function = "MerchantService.OpenMerchantRequest", merchantId = 1 }, read);
			long purse = response.merchantData.merchantGold;
			Send(new SellMerchantRequest { function = "MerchantService.SellRequest", merchantId = 1, itemType = MerchantItemType.Item, itemId = 0, count = 2 }, read);
			Assert.False(response.success);
			Send(new BuyMerchantRequest { function = "MerchantService.BuyRequest", merchantId = 1, itemType = MerchantItemType.Gear, itemId = -5, count = 1 }, read);
			Assert.False(response.success);

			// the first wallet holds 5000 gold: the potion's 6 gold leave the merchant but stop at the wallet
			GiveGold(4900);
			Send(new SellMerchantRequest { function = "MerchantService.SellRequest", merchantId = 1, itemType = MerchantItemType.Item, itemId = 0, count = 1 }, read);
			Assert.True(response.success);
			Assert.Equal(purse - 6, response.merchantData.merchantGold);
			Assert.Equal(5000, response.merchantData.newGoldBalance);
		}

		[Fact]
		public void BlacksmithForgesGearFromItemsAndGoldAndSpeedsItUpForGems()
		{
			ProgressRun.ToGameScreenClear();
			ProgressRun.GiveItems(50, 2);
			// Dash Town's blacksmith stands on the road where each run begins, and is touched
			ProgressRun.StartAdventure();
			Assert.True(GameRun.Until(() =>
			{
				foreach (GameObject go in EngineLoop.SceneObjects())
				{
					Clickable c = go.GetComponent<Clickable>();
					if (c != null && c.currentNodeCmp.clickType == ClickableNC.ClickableType.Blacksmith)
					{
						Minigames.Touch(Minigames.ScreenPoint(c.Renderer_SpriteRenderer.bounds.center), 0.05f);
					}
				}
				return Shown(UI.activeSubscreen as SubScreenBlacksmith);
			}));
			int gear = PlayerManager.GetGearCount();

			// with gold enough and scraps short, only the scraps missing are named
			Assert.True(GameRun.Tap("ForgeButton"));
			Assert.True(GameRun.Until(() => Shown(UI.activePopup as PopupNotEnoughGold)));
			PopupNotEnoughGold popup = (PopupNotEnoughGold)UI.activePopup;
			Assert.Equal("", popup.Body_UILabel.text);
			Assert.Equal("Goblin Tooth x3\n", popup.Items_UILabel.text);
			Assert.True(GameRun.Tap("CancelButton"));
			ProgressRun.GiveItems(50, 3);
			// the forges turned through to the first again count the scraps anew
			Assert.True(GameRun.Until(() => UI.activePopup == null && GameRun.Tap("NextButton")));
			Assert.True(GameRun.Tap("PrevButton"));

			// forge 1 at level 1: 5 scraps and 100 gold, for 300 seconds
			Assert.True(GameRun.Tap("ForgeButton"));
			Assert.True(GameRun.Until(() => PlayerManager.GetForgeForBlacksmith(1) != null));
			BlacksmithForgeInst forge = PlayerManager.GetForgeForBlacksmith(1);
			Assert.Equal(1, forge.forgeDefId);
			Assert.InRange(ServerManager.GetSecondsUntil(forge.completeUnixTimestamp), 295, 300);
			Assert.Equal(0, PlayerManager.Gold);
			Assert.Null(PlayerManager.GetItemInstance(50));

			// gemCostPerSecond: the 300 seconds cost 1 gem
			Assert.True(GameRun.Until(() => GameRun.Tap("SpeedUpButton")));
			Assert.True(GameRun.Until(() => PlayerManager.Gems == 19));
			Assert.True(GameRun.Until(() => GameRun.Tap("CollectButton")));
			Assert.True(GameRun.Until(() => PlayerManager.GetForgeForBlacksmith(1) == null));
			Assert.Equal(gear + 1, PlayerManager.GetGearCount());
		}

		[Fact]
		public void BlacksmithForgesOneAtATimeAndGivesNothingBeforeItIsDone()
		{
			Rules.NewPlayer();
			ProgressRun.GiveItems(50, 10);
			BlacksmithForgeResponse response = null;
			Action<string> read = json => response = JsonUtility.FromJson<BlacksmithForgeResponse>(json);
			Send(new BlacksmithForgeRequest { function = "BlacksmithService.StartForge", blacksmithDefId = 1, forgeDefId = 2 }, read);
			Assert.False(response.success);
			Send(new BlacksmithForgeRequest { function = "BlacksmithService.StartForge", blacksmithDefId = 1, forgeDefId = 1 }, read);
			Assert.True(response.success);
			Send(new BlacksmithForgeRequest { function = "BlacksmithService.CollectForge", blacksmithDefId = 1, forgeDefId = 1 }, read);
			Assert.False(response.success);
			GiveGold(100);
			Send(new BlacksmithForgeRequest { function = "BlacksmithService.StartForge", blacksmithDefId = 1, forgeDefId = 1 }, read);
			Assert.False(response.success);
			Assert.Equal(100, PlayerManager.Gold);
		}

		[Fact]
		public void ShopTabSellsGoldABlessingAndAChestForGems()
		{
			ProgressRun.ToGameScreenClear();
			Assert.True(GameRun.Tap("ShopTab"));
			int gear = PlayerManager.GetGearCount();

			// 1000 gold for 10 gems
			Assert.True(GameRun.Until(() => TapShopItem(DefManager.GetIAPShopGoldItems()[0].GetIAPShopName())));
			Assert.True(GameRun.Until(() => PlayerManager.Gold == 1100));
			Assert.Equal(10, PlayerManager.Gems);

			// the angler's blessing: 5 gems for 30 minutes
			Assert.True(TapShopItem(DefManager.GetBlessingByDefId(6).LocalizedName));
			Assert.True(GameRun.Until(() => Shown(UI.activePopup as PopupBlessingDetails) && GameRun.Tap("BuyButton")));
			Assert.True(GameRun.Until(() => PlayerManager.GetBlessingInst(6) != null));
			Assert.Equal(5, PlayerManager.Gems);
			Assert.InRange(ServerManager.GetSecondsUntil(PlayerManager.GetBlessingInst(6).expirationUnixTimestamp), 29 * 60, 30 * 60);

			// a wooden chest for its 5 gems at level 1, opened at once: 20 to 50 gold, up to a gem and a piece of gear
			Assert.True(TapShopItem(DefManager.GetChestDef(0).LocalizedName));
			Assert.True(GameRun.Until(() => Shown(UI.activePopup as PopupChestDetails) && GameRun.Tap("BuyChestButton")));
			Assert.True(GameRun.Until(() => PlayerManager.GetGearCount() == gear + 1));
			Assert.InRange(PlayerManager.Gems, 0, 1);
			Assert.InRange(PlayerManager.Gold, 1120, 1150);
		}

		[Fact]
		public void GemBundleStaysUnpaidAndAReceiptTheServerCannotVerifyGivesNothing()
		{
			ProgressRun.ToGameScreenClear();
			Assert.True(GameRun.Tap("ShopTab"));
			IAPShopGemBundleDef bundle = DefManager.iapShopData.gemBundles[0];
			Assert.True(GameRun.Until(() => TapShopItem(bundle.GetIAPShopName())));
			GameRun.Frames(1f);
			Assert.False(InnerScreenShop.instance.makingPurchase);
			Assert.Equal(20, PlayerManager.Gems);

			// a receipt as the store hands one over after payment goes to the server, which finds nothing paid
			PurchaseResult result = new PurchaseResult();
			bool answered = false;
			PlatformManager.VerifyReceipt(bundle.identifier, "{\"Payload\":\"{\\\"json\\\":\\\"{}\\\",\\\"signature\\\":\\\"none\\\"}\"}", r =>
			{
				result = r;
				answered = true;
			});
			Rules.Wait(() => answered);
			Assert.Null(result);
			Assert.Equal(20, PlayerManager.Gems);
		}

		[Fact]
		public void BlessingIsFreeOnceADayWhereItsDefAllowsAndPaidOtherwise()
		{
			Rules.NewPlayer();
			BlessingActivateResponse response = null;
			Action<string> read = json => response = JsonUtility.FromJson<BlessingActivateResponse>(json);
			Send(new BlessingActivateRequest { function = "IAPShopService.ActivateBlessing", blessingId = 6, freeUse = true }, read);
			Assert.False(response.success);
			Send(new BlessingActivateRequest { function = "IAPShopService.ActivateBlessing", blessingId = 0, freeUse = true }, read);
			Assert.True(response.success);
			Assert.Equal(20, response.gemBalance);
			Send(new BlessingActivateRequest { function = "IAPShopService.ActivateBlessing", blessingId = 0, freeUse = true }, read);
			Assert.False(response.success);

			// paid again, it lasts its 60 minutes longer
			Send(new BlessingActivateRequest { function = "IAPShopService.ActivateBlessing", blessingId = 0 }, read);
			Assert.True(response.success);
			Assert.Equal(10, response.gemBalance);
			Assert.InRange(ServerManager.GetSecondsUntil(response.activeBlessings[0].expirationUnixTimestamp), 119 * 60, 120 * 60);
		}

		[Fact]
		public void MysteryChestOpensIntoItsGoldAndRewardsOnce()
		{
			ProgressRun.ToGameScreenClear();
			Game.CheckServerForMysteryChestDrop(MysteryChestType.Mystery, Vector3.zero);
			Assert.True(GameRun.Until(() => PlayerManager.GetAllMysteryChests().Count == 1));
			MysteryChestInst chest = PlayerManager.GetAllMysteryChests()[0];
			long gold = 100 + chest.guaranteedGold;
			long gems = 20;
			foreach (RewardDef reward in chest.rewards)
			{
				gold += reward.rewardType == RewardType.Gold ? reward.amount : 0;
				gems += reward.rewardType == RewardType.Gems ? reward.amount : 0;
			}
			bool completed = false;
			UI.ShowMysteryChestPopup(chest, () => completed = true);
			Assert.True(GameRun.Until(() => Shown(UI.activeSubscreen as SubScreenMysteryChestBonus) && GameRun.Tap("OpenChestButton")));
			Assert.True(GameRun.Until(() => PlayerManager.GetAllMysteryChests().Count == 0));
			Assert.Equal(gold, PlayerManager.Gold);
			Assert.Equal(gems, PlayerManager.Gems);
			Assert.True(GameRun.Until(() => Shown(UI.activePopup as PopupBonusCollected) && GameRun.Tap("OkButton")));
			Assert.True(GameRun.Until(() => completed));

			OpenMysteryChestResponse again = null;
			Send(new OpenMysteryChestRequest { function = "BattleService.OpenMysteryChest", id = chest.id }, json => again = JsonUtility.FromJson<OpenMysteryChestResponse>(json));
			Assert.False(again.success);
		}

		[Fact]
		public void ToolUpgradeTakesTheGoldAndMaterialsOfItsLevel()
		{
			ProgressRun.ToGameScreenClear();
			ToolInst tool = FindTool(0);
			// the boomerang's first upgrade: player level 2, 150 gold and 3 scraps
			ProgressRun.GiveXp(100);
			GiveGold(50);
			ProgressRun.GiveItems(50, 3);
			UI.ShowUpgradeSubscreen(new UpgradeSubScreenRequest(DefManager.GetToolDef(0), tool));
			// its materials shown, Buy takes
			Assert.True(GameRun.Until(() => Shown(UI.activeSubscreen as SubScreenUpgrade) && !SubScreenUpgrade.inAnimation && GameRun.Tap("Buy")));
			Assert.True(GameRun.Until(() => tool.level == 2));
			Assert.Equal(0, PlayerManager.Gold);
			Assert.Null(PlayerManager.GetItemInstance(50));
		}

		[Fact]
		public void UpgradeWaitsForThePlayerLevelOfEachStep()
		{
			Rules.NewPlayer();
			FindTool(0);
			GiveGold(1000);
			ProgressRun.GiveItems(50, 8);
			UpgradeResponse response = null;
			Action<string> read = json => response = JsonUtility.FromJson<UpgradeResponse>(json);
			UpgradeRequest upgrade = new UpgradeRequest { function = "PlayerService.UpgradeRequest", upgradeType = UpgradeType.Tool, defId = 0 };
			Send(upgrade, read);
			Assert.False(response.success);
			ProgressRun.GiveXp(100);
			Send(upgrade, read);
			Assert.True(response.success);
			Assert.Equal(1100 - 150, response.goldBalance);
			// level 2 to 3 asks for player level 4
			Send(upgrade, read);
			Assert.False(response.success);
		}

		[Fact]
		public void RydianTradesScrapsAndGoldForAPotion()
		{
			ProgressRun.ToGameScreenClear();
			ProgressRun.GiveItems(90, 5);
			// his nodes come with the sign-in; on node 502 he shows by his chance, here made certain, and is touched
			Assert.Equal(new[] { 1 }, PlayerManager.availableRydianNodeDefIds);
			DefManager.rydianDefFile.GetNodeDef(1).spawnChance = 100;
			Minigames.ToNode(502);
			Clickable rydian = null;
			Assert.True(GameRun.Until(() =>
			{
				foreach (GameObject go in EngineLoop.SceneObjects())
				{
					Clickable c = go.GetComponent<Clickable>();
					rydian = c != null && c.currentNodeCmp.clickType == ClickableNC.ClickableType.Rydian ? c : rydian;
				}
				return rydian != null;
			}));
			Func<bool> touched = () =>
			{
				Minigames.Touch(Minigames.ScreenPoint(rydian.Renderer_SpriteRenderer.bounds.center), 0.05f);
				return UI.activeSubscreen is SubScreenRydian;
			};
			// his trades refused by the server the first time: the spinner gives way, and the next opening loads them
			Handler load = Server.authenticated["RydianService.LoadData"];
			Server.authenticated["RydianService.LoadData"] = (request, player) => Play.Result(false);
			try
			{
				Assert.True(GameRun.Until(touched));
				Assert.True(GameRun.Until(() => Shown(UI.activeSubscreen as SubScreenRydian) && !SubScreenRydian.instance.Spinner_T.gameObject.activeSelf, 10f));
			}
			finally
			{
				Server.authenticated["RydianService.LoadData"] = load;
			}
			Assert.True(GameRun.Tap("ExitButton"));
			Assert.True(GameRun.Until(() => UI.activeSubscreen == null));
			Assert.True(GameRun.Until(touched));
			Assert.True(GameRun.Until(() => Shown(UI.activeSubscreen as SubScreenRydian) && GameRun.Tap("TradeButton")));
			Assert.True(GameRun.Until(() => PlayerManager.HasItemCount(2, 1)));
			Assert.Null(PlayerManager.GetItemInstance(90));
			Assert.Equal(50, PlayerManager.Gold);
			Assert.Equal(0, PlayerManager.rydianData.GetTradeInst(1).remaining);
		}

		[Fact]
		public void GoldMissingForAPurchaseIsBoughtWithGemsAndThePurchaseGoesThrough()
		{
			ProgressRun.ToGameScreenClear();
			ScreenShop shop = OpenMerchant();
			// a big health potion costs 120 gold: the 20 missing cost 1 gem at IAPShopDefs' goldToGemRatio
			SelectItem(shop, 2);
			Assert.True(GameRun.Tap("BuySell"));
			Assert.True(GameRun.Until(() => Shown(UI.activePopup as PopupNotEnoughGold) && GameRun.Tap("BuyButton")));
			Assert.True(GameRun.Until(() => PlayerManager.HasItemCount(2, 1)));
			Assert.Equal(0, PlayerManager.Gold);
			Assert.Equal(19, PlayerManager.Gems);
		}

		[Fact]
		public void MissingMaterialsArePricedInGemsAndNotSoldBeyondTheGems()
		{
			Rules.NewPlayer();
			PurchaseMissingGoldResponse response = null;
			Action<string> read = json => response = JsonUtility.FromJson<PurchaseMissingGoldResponse>(json);
			ItemIdCountPair[] scraps = { new ItemIdCountPair { itemDefId = 50, count = 2 } };
			Send(new PurchaseMissingGoldRequest { function = "PlayerService.PurchaseMissingGold", goldAmount = 5000, items = scraps }, read);
			Assert.False(response.success);
			Send(new PurchaseMissingGoldRequest { function = "PlayerService.PurchaseMissingGold", goldAmount = 0, items = scraps }, read);
			Assert.True(response.success);
			Assert.Equal(19, response.newGemBalance);
			Assert.Equal(100, response.newGoldBalance);
			Assert.Equal(2, response.items[0].count);
		}

		[Fact]
		public void DisplayNameIsSavedFromTheNameEntry()
		{
			ProgressRun.ToGameScreenClear();
			UI.ShowPopup(UISubType.PopupGuildMemberNameEntry);
			Assert.True(GameRun.Until(() => Shown(UI.activePopup as PopupGuildMemberNameEntry)));
			((PopupGuildMemberNameEntry)UI.activePopup).NameInput_UIInput.value = "Ember Knight";
			Assert.True(GameRun.Tap("SaveButton"));
			Assert.True(GameRun.Until(() => PlayerManager.DisplayName == "Ember Knight"));
		}

		[Fact]
		public void DisplayNameIsTrimmedAndHeldToGuildDataLength()
		{
			Rules.NewPlayer();
			ChangeDisplayNameResponse response = null;
			Action<string> read = json => response = JsonUtility.FromJson<ChangeDisplayNameResponse>(json);
			Send(new ChangeDisplayNameRequest { function = "PlayerService.ChangeDisplayName", name = "Seventeen letters" }, read);
			Assert.False(response.success);
			Send(new ChangeDisplayNameRequest { function = "PlayerService.ChangeDisplayName", name = "  Ember  " }, read);
			Assert.True(response.success);
			Assert.Equal("Ember", response.name);
		}
	}
}
