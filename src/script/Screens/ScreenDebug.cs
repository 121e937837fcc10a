/*
 * Provides an in-game debug panel that sends cheat and account requests to the server and applies
 * the results to local player state and UI. Most actions follow one pattern: validate text from a
 * UI label, fill a DEBUG_ request with a "DebugService.*" function name, send it through
 * ServerManager.SendRequest, and in the callback parse the JSON with JsonUtility and act only when
 * success is true. The give-XP, give-item and give-gear actions each use an in-flight flag, set
 * before sending and cleared first in the callback, so a second click does nothing until the reply
 * arrives. Account-level actions close the panel and ask for an app restart instead of rebuilding
 * local state. Update rewrites every toggle label each frame, and enabling or disabling the panel
 * pauses or resumes the game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using PRIDALIN;
using CALNEVEL;


namespace CALNEVEL
{
    public partial class ScreenDebug : UIBase
    {
        #region UI
        #endregion

        /// <summary>
        /// Static, so other code can read it without an instance; Update overwrites it every frame
        /// from EnemyLevelSlider, keeping it in the range 1 to 100.
        /// </summary>
        public static int enemySpawnLevel = 1;




        /// <summary>
        /// Schedules a test local notification with a random delay argument from Random.Range(0,
        /// 12); the integer overload excludes 12, so values run 0 to 11.
        /// </summary>
        void DebugPushNotif()
        {
            PlatformManager.ScheduleDeviceNotification("Test", "Test Hello", UnityEngine.Random.Range(0, 12), 10);
        }

        void ToggleNetworkDebug()
        {
            networkDebug = !networkDebug;
        }

        /// <summary>
        /// Empty text returns early; any other text goes to int.Parse, which throws on input that
        /// is not a whole number. Negative amounts are rejected, but zero is sent.
        /// </summary>
        void GiveXp()
        {
            if (string.IsNullOrEmpty(GiveXpValue_UILabel.text))
                return;
            int xp = int.Parse(GiveXpValue_UILabel.text);
            if (xp < 0)
                return;

            // A duplicate click while a request is in flight is dropped silently, not queued.
            if (!_givingXp)
            {
                _givingXp = true;
                DEBUG_GiveXpRequest req = new DEBUG_GiveXpRequest();
                req.function = "DebugService.GiveXp";
                req.xp = xp;
                ServerManager.SendRequest(req, OnGiveXpCallback);
            }
        }


        /// <summary>
        /// Clears the in-flight flag before parsing, so it is reset whether or not the server
        /// reports success.
        /// </summary>
        void OnGiveXpCallback(string jsonData)
        {
            _givingXp = false;
            DEBUG_GiveXpResponse resp = JsonUtility.FromJson<DEBUG_GiveXpResponse>(jsonData);
            if (resp.success)
            {
                CharacterClassInst cci = PlayerManager.CurrentClassInst;

    			// The server's xp value is used, not the amount typed, and the gain is credited at
    			// position zero in the adventure map's starting area.
    			PlayerManager.AddXp(resp.xp, Vector3.zero, Game.Def.AdventureMap.startingAreaId);

                // Local data is written to disk only if the level-up data or new character
                // instances actually changed something, as reported by the two calls below.
                bool needToSavePid = false;

                if (cci.AddPossibleLevelUpData(resp.levelUpData))
                    needToSavePid = true;

                if (PlayerManager.AddNewClassInstances(resp.levelUpData.newCharacters))
                    needToSavePid = true;

                // The input is cleared only on success, so a failed request leaves the typed
                // amount ready to resend.
                GiveXpValue_UILabel.text = string.Empty;

                InnerScreenInventory.instance.RefreshUI(false);
                ScreenGame.instance.RefreshUI();
                ScreenGame.instance.CheckForNewNotifications();

    			if (needToSavePid == true)
    				Game.SaveLocalDataToDisk();

            }

        }

        /////////////////////////DEBUG LOG

        void ToggleDebugLog()
        {
            if (ScreenHUD.instance != null)
                ScreenHUD.instance.ToggleDebugLog();
        }


        /// <summary>
        /// When false, PopulatePlayerAttributes hides attributes whose current value is exactly 0.
        /// </summary>
        bool _showAttributesWithZeroValue = false;
        /// <summary>
        /// Flips the zero-value filter and rebuilds the whole list right away.
        /// </summary>
        void TogglePlayerAttributes()
        {
            _showAttributesWithZeroValue = !_showAttributesWithZeroValue;
            PopulatePlayerAttributes();
        }

        /// <summary>
        /// Holds the rows currently shown; PopulatePlayerAttributes destroys and replaces them on
        /// each call. It stays null until the first populate.
        /// </summary>
        List<CmpDebugAttributeEntry> attributeEntries;
        /// <summary>
        /// Rebuilds the attribute list in three steps: destroy the old rows and re-layout the empty
        /// grid, collect every Attrib from 0 up to but not including TOTAL sorted by name, then
        /// create a row for each that passes the zero filter. The grid and scroll view are reset
        /// both before and after so the layout matches the current rows.
        /// </summary>
        void PopulatePlayerAttributes()
        {
            //clean up old
            if (attributeEntries != null)
            {
                for (int i = 0; i < attributeEntries.Count; i++)
                {
                    CmpDebugAttributeEntry entry1 = attributeEntries[i];
                    entry1.Destroy();
                }

                attributeEntries.Clear();
            }

            PlayerAttribsGrid_UIGrid.Reposition();
            PlayerAttribsScroll_UIScrollView.ResetPosition();

            //sort by name
            List<KeyValuePair<Attrib, string>> allAttribs = new System.Collections.Generic.List<KeyValuePair<Attrib, string>>();
            for (int i = 0; i < (int)Attrib.TOTAL; i++)
            {
                Attrib attrib1 = (Attrib)i;
                KeyValuePair<Attrib, string> keyVal1 = new KeyValuePair<Attrib, string>(attrib1, attrib1.ToString());
                allAttribs.Add(keyVal1);
            }

            allAttribs.Sort(SortAttributes);

            //do the display bit
            attributeEntries = new System.Collections.Generic.List<CmpDebugAttributeEntry>();
            for (int i = 0; i < allAttribs.Count; i++)
            {
                KeyValuePair<Attrib, string> kv1 = allAttribs[i];

                float val1 = Game.player.GetAttributeValue(kv1.Key);

                // The comparison is exact float equality, so a value such as 0.001 is still
                // listed.
                if (_showAttributesWithZeroValue == false && val1 == 0)
                    continue;

                // The last argument is the position in the name-sorted list, not the enum value,
                // and it keeps counting past skipped entries.
                CmpDebugAttributeEntry entry1 = new CmpDebugAttributeEntry(PlayerAttribsGrid_T, kv1.Value, val1.ToString(), i);
                attributeEntries.Add(entry1);
            }

            PlayerAttribsGrid_UIGrid.Reposition();
            PlayerAttribsScroll_UIScrollView.ResetPosition();
        }

        /// <summary>
        /// Compares names with string.CompareTo, which is culture-sensitive, so the order is
        /// alphabetical rather than enum order.
        /// </summary>
        int SortAttributes(KeyValuePair<Attrib, string> a, KeyValuePair<Attrib, string> b)
        {
            return a.Value.CompareTo(b.Value);
        }


		/// <summary>
		/// Pauses only from Playing, so opening the panel from any other state leaves that state
		/// alone. The three perk inputs are cleared on every open.
		/// </summary>
		public void OnEnable()
		{
			if (Game.state == GameState.Playing)
				Game.SetGameState(GameState.Paused);

			SetPerkValue1_UILabel.text = string.Empty;
            SetPerkValue2_UILabel.text = string.Empty;
            SetPerkValue3_UILabel.text = string.Empty;
		}

		/// <summary>
		/// Checks only whether the current state is Paused, so closing resumes play even when that
		/// pause did not come from OnEnable.
		/// </summary>
		public void OnDisable()
		{
			if (Game.state == GameState.Paused)
				Game.SetGameState(GameState.Playing);

		}

        /// <summary>
        /// Checks that the item def exists locally before contacting the server, so an unknown id
        /// sends nothing. A count of zero passes the check; negatives do not.
        /// </summary>
        void GiveItem()
        {
            if (string.IsNullOrEmpty(ItemDefIdValue_UILabel.text))
                return;
            int itemDefId = int.Parse(ItemDefIdValue_UILabel.text);
            ItemDef itemDef = DefManager.GetItemDef(itemDefId);
            if (itemDef == null)
                return;

            if (string.IsNullOrEmpty(ItemCountValue_UILabel.text))
                return;
            int count = int.Parse(ItemCountValue_UILabel.text);
            if (count < 0)
                return;

            if (!_givingItem)
            {
                _givingItem = true;
                DEBUG_GiveItemRequest req = new DEBUG_GiveItemRequest();
                req.function = "DebugService.GiveItem";
                req.itemDefId = itemDefId;
                req.count = count;
                ServerManager.SendRequest(req, (string jsonData) =>
                    {
                        _givingItem = false;
                        DEBUG_GiveItemResponse resp = JsonUtility.FromJson<DEBUG_GiveItemResponse>(jsonData);
                        if (resp.success)
                        {
                            ItemDefIdValue_UILabel.text = string.Empty;
                            ItemCountValue_UILabel.text = string.Empty;

                            // The returned item instance is initialized and flagged new before it
                            // is added, so the inventory refresh can mark it.
                            resp.itemInst.Initialize();
                            resp.itemInst.isNew = true;

                            PlayerManager.AddItems(resp.itemInst);

							InnerScreenInventory.instance.RefreshUI(true);

							ScreenGame.instance.CheckForNewNotifications();
							Game.SaveLocalDataToDisk();
                        }
                    });
            }
        }





        /// <summary>
        /// TipManager.Reset runs before any validation, so it happens even when the inputs are
        /// rejected.
        /// </summary>
        void GiveGear()
        {
            TipManager.Reset();

            if (string.IsNullOrEmpty(GearDefIdValue_UILabel.text))
                return;
            int gearDefId = int.Parse(GearDefIdValue_UILabel.text);
            GearDef gearDef = DefManager.GetGearDef(gearDefId);
            if (gearDef == null)
                return;

            if (string.IsNullOrEmpty(RarityValue_UILabel.text))
                return;
            int rarity = int.Parse(RarityValue_UILabel.text);
            // Rarity must be 0 to 4 inclusive, and level 0 to DefManager.MaxLevel inclusive;
            // anything outside either range returns without a request.
            if (rarity < 0 || rarity > 4)
                return;

            if (string.IsNullOrEmpty(LevelValue_UILabel.text))
                return;
            int level = int.Parse(LevelValue_UILabel.text);
            if (level < 0 || level > DefManager.MaxLevel)
                return;

            if (!_givingGear)
            {
                _givingGear = true;
                DEBUG_GiveGearRequest req = new DEBUG_GiveGearRequest();
                req.function = "DebugService.GiveGear";
                req.gearDefId = gearDefId;
                req.rarity = rarity;
                req.level = level;
                ServerManager.SendRequest(req, DEBUG_OnGiveGearCallback);
            }
        }

        /// <summary>
        /// Mirrors the give-item callback: clear the flag, initialize the server's gear instance,
        /// mark it new, add it, refresh the inventory, and save to disk.
        /// </summary>
        void DEBUG_OnGiveGearCallback(string jsonData)
        {
            _givingGear = false;
            DEBUG_GiveGearResponse resp = JsonUtility.FromJson<DEBUG_GiveGearResponse>(jsonData);
            if (resp.success)
            {
                resp.gearInst.Initialize();
                resp.gearInst.isNew = true;

                PlayerManager.AddGearInstance(resp.gearInst);

				InnerScreenInventory.instance.RefreshUI(true);

				ScreenGame.instance.CheckForNewNotifications();
				Game.SaveLocalDataToDisk();
            }
        }

        void SetPerks()
        {
        }

        /// <summary>
        /// Has no in-flight flag and changes no local gear; on success it closes the panel and asks
        /// for a restart so the new gear is loaded then.
        /// </summary>
        void GiveAllGear()
        {
            DEBUG_GiveAllGearRequest req = new DEBUG_GiveAllGearRequest();
            req.function = "DebugService.GiveAllGear";
            ServerManager.SendRequest(req, (string jsonData) =>
            {
                DEBUG_GiveAllGearResponse resp = JsonUtility.FromJson<DEBUG_GiveAllGearResponse>(jsonData);
                if (resp.success)
                {
                    UI.ShowDebugScreen(false);
                    UI.ShowConfirmation(new OkRequest
                    {
                        title = "Restart",
                        body = "Please restart the app"
                    });
                }
            });
        }

        void DeleteAllGear()
        {
            DEBUG_DeleteAllGearRequest req = new DEBUG_DeleteAllGearRequest();
            req.function = "DebugService.DeleteAllGear";
            ServerManager.SendRequest(req, DeleteAllGearCallback);
        }

        /// <summary>
        /// On success the local gear goes first, then display data is rebuilt, equipment is
        /// re-read, and the displayed model is redrawn from the new data before the screens
        /// refresh. This order keeps the model and the UI matched to the emptied inventory.
        /// </summary>
        void DeleteAllGearCallback(string jsonData)
        {
            DEBUG_DeleteAllGearResponse resp = JsonUtility.FromJson<DEBUG_DeleteAllGearResponse>(jsonData);
            if (resp.success)
            {
                PlayerManager.DEBUG_DeleteAllGear();
                PlayerManager.RefreshDisplayData();
                Game.player.RefreshEquipment();
                Game.displayPlayer.SetDisplayData(PlayerManager.displayData, "FrontIdle", 1f, false, true);

                InnerScreenInventory.instance.RefreshUI(true);
                ScreenGame.instance.RefreshUI();
                ScreenGame.instance.CheckForNewNotifications();
            }
        }

        /// <summary>
        /// Selects exactly the tab whose selectionIndex equals index and deselects the rest; if
        /// none match, every tab ends up deselected.
        /// </summary>
        void Select(int index)
        {
            currentSelectionIndex = index;
            for (int i = 0; i < tabContents.Length; i++)
            {
                DebugTab dt = tabContents[i];
                dt.Select(currentSelectionIndex == dt.selectionIndex ? true : false);
            }
        }

        /// <summary>
        /// Runs every frame and rewrites every status label from the current flags, so labels stay
        /// correct however a flag was changed.
        /// </summary>
        void Update()
        {

			Invincible_LBL_UILabel.text = "Invincible " + (Game.player.Invincible == true ? "(ON)" : "(OFF)");
			NoDamage_LBL_UILabel.text = "No Damage " + (Game.player.DebugNoDamage == true ? "(ON)" : "(OFF)"); 

            // A value of 0 is raised to 0.01, so the panel alpha used just below never reaches
            // zero.
            if (cmpSliderBar_UISlider.value == 0)
                cmpSliderBar_UISlider.value = 0.01f;
            ScreenDebug_UIPanel.alpha = cmpSliderBar_UISlider.value;

			// Mathf.Lerp clamps the slider value to 0..1 and the int cast truncates; for example
			// 0.5 gives 50.5, stored as 50, and only a value of 1 gives 100.
			enemySpawnLevel = (int)Mathf.Lerp(1, 100, EnemyLevelSlider_UISlider.value);

            EnemyLevelSlider_Label_UILabel.text = enemySpawnLevel.ToString();

            DropletOnClick_LBL_UILabel.text = "RandDroplet onClick" + (randDropletOnClick == true ? "(ON)" : "(OFF)");
            GoldRainMode_LBL_UILabel.text = "Golden Shower " + (goldRainOnClick == true ? "(ON)" : "(OFF)");
			ExplosionClick_LBL_UILabel.text = "Explosion onClick " + (explosionOnClick == true ? "(ON)" : "(OFF)");
			// Shows (ON) when cooldownsOff is false, which is inverted from the other toggles; the
			// Monster Spawning label below works the same way with disableMonsterSpawning.
			Cooldowns_LBL_UILabel.text = "Cooldowns " + (cooldownsOff == false ? "(ON)" : "(OFF)");

			RainbowMode_LBL_UILabel.text = "Rainbow Mode" + (rainbowMode == true ? "(ON)" : "(OFF)");
			MatrixMode_LBL_UILabel.text = "Matrix Mode" + (matrixMode == true ? "(ON)" : "(OFF)");

            MonsterSpawningBtn_LBL_UILabel.text = "Monster Spawning" + (disableMonsterSpawning == false ? "(ON)" : "(OFF)");
            MonsterInstaKillText_UILabel.text = "Insta Kill" + (instaMonsterKill == true ? "(ON)" : "(OFF)");

			ToggleDebugMode_LBL_UILabel.text = "ToggleDebug" + (Game.DebugMode == true ? "(ON)" : "(OFF)");

            NetworkDebugButtonLabel_UILabel.text = "Network Debug" + (networkDebug == true ? "(ON)" : "(OFF)");
            AutoModeOnClick_LBL_UILabel.text = "Auto Mode" + (Game.autoModeEnabled == true ? "(ON)" : "(OFF)");
			// When the player is not on a section, the text becomes "Current Node Id: ---".
			NodeWarpInputCurrent_UILabel.text = "Current Node Id: " + (Game.player.onSection != null ? Game.player.onSection.currentNode.id.ToString() : string.Empty + "---");

            // The speed toggle shows ON only while currentAcceleration is above zero.
            if (Game.player.currentAcceleration <= 0)
            {
                TogglePlayerSpeed_LBL_UILabel.text = "Toggle Player Speed (OFF)";
            }
            else
            {
                TogglePlayerSpeed_LBL_UILabel.text = "Toggle Player Speed (ON)";
            }
        }

        /// <summary>
        /// Every argument defaults to zero or false, so a call without arguments sends a request
        /// that changes nothing. The reply's balances replace the local gold and gems without
        /// checking success, and all top-info bars then refresh.
        /// </summary>
        public void ModifyCurrencyRequest(int goldToAdd = 0, int gemsToAdd = 0, bool zeroGold = false, bool zeroGems = false)
        {
            DEBUG_ModifyCurrencyRequest req = new DEBUG_ModifyCurrencyRequest();
            req.function = "DebugService.ModifyCurrency";
            req.goldToAdd = goldToAdd;
            req.zeroGold = zeroGold;
            req.gemsToAdd = gemsToAdd;
            req.zeroGems = zeroGems;
            ServerManager.SendRequest(req, (string json) => 
            {
                DEBUG_ModifyCurrencyResponse resp = JsonUtility.FromJson<DEBUG_ModifyCurrencyResponse>(json);
                PlayerManager.SetGoldAndGemsFromServer(resp.serverGoldBalance, resp.serverGemBalance, true);
                CmpTopInfo.RefreshAll();
            });
        }

        /// <summary>
        /// Both entry points share DeleteAccount; this one also asks for local data files to be
        /// removed.
        /// </summary>
        public static void DeleteAccountClicked()
        {
            DeleteAccount(true);
        }

        public static void NewAccountClicked()
        {
            DeleteAccount(false);
        }

        /// <summary>
        /// Static, so it can run without a panel instance. It identifies the account by platform
        /// type and id rather than a player id.
        /// </summary>
        static void DeleteAccount(bool deleteOldData)
        {
            DEBUG_DeleteAccountRequest req = new DEBUG_DeleteAccountRequest();
            req.function = "DebugService.DeleteAccount";
           
			req.platformType = PlatformManager.GetPlatformType();
			req.platformId = PlatformManager.GetPlatformId();
            req.deleteOldData = deleteOldData;
            ServerManager.SendRequest(req, DEBUG_DeleteAccountCallback);
        }   

        /// <summary>
        /// Local files are removed only when the reply's own deleteOldData is true, not the
        /// argument that was sent.
        /// </summary>
        static void DEBUG_DeleteAccountCallback(string jsonData)
        {
            DEBUG_DeleteAccountResponse resp = JsonUtility.FromJson<DEBUG_DeleteAccountResponse>(jsonData);
            if (resp.success)
            {
                UI.ShowDebugScreen(false);

                if (resp.deleteOldData == true)
                    Game.DEBUG_RemoveDataFiles();

                UI.ShowConfirmation(new OkRequest
                {
                    title = "Restart",
                    body = "Please restart the app"
                });
            }
        }

        /// <summary>
        /// Only the server account is reset here; local state is left for the restart the
        /// confirmation asks for.
        /// </summary>
        void ResetChar()
        {
            DEBUG_ResetAccountRequest req = new DEBUG_ResetAccountRequest();
            req.function = "DebugService.ResetAccount";
            ServerManager.SendRequest(req, DEBUG_ResetAccountCallback);
        }   

        void DEBUG_ResetAccountCallback(string jsonData)
        {
            DEBUG_ResetAccountResponse resp = JsonUtility.FromJson<DEBUG_ResetAccountResponse>(jsonData);
            if (resp.success)
            {
                UI.ShowDebugScreen(false);
                UI.ShowConfirmation(new OkRequest
                {
                    title = "Restart",
                    body = "Please restart the app"
                });
            }
        }

        /// <summary>
        /// Key items granted here appear only after a restart; nothing is added locally.
        /// </summary>
        void DEBUG_AllKeyItems()
        {
            DEBUG_BasicRequest req = new DEBUG_BasicRequest();
            req.function = "DebugService.GiveAllKeyItems";
            ServerManager.SendRequest(req, DEBUG_AllKeyItemsCallback);
        }

        void DEBUG_AllKeyItemsCallback(string jsonData)
        {
            DEBUG_BasicResponse resp = JsonUtility.FromJson<DEBUG_BasicResponse>(jsonData);
            if (resp.success)
            {
                UI.ShowDebugScreen(false);
                UI.ShowConfirmation(new OkRequest
                {
                    title = "There Ya Go,",
                    body = "Restart the app to get the items"
                });
            }
        }

        /// <summary>
        /// The text must parse as an int; otherwise nothing is sent and playerId keeps its -1
        /// default unused.
        /// </summary>
        void LinkAccountClicked()
        {
            int playerId = -1;
            if (!string.IsNullOrEmpty(LinkAccountValue_UILabel.text) && int.TryParse(LinkAccountValue_UILabel.text, out playerId))
            {
                DEBUG_LinkAccountRequest req = new DEBUG_LinkAccountRequest();
                req.function = "DebugService.LinkAccount";
                req.platformType = PlatformManager.GetPlatformType();
                req.platformId = PlatformManager.GetPlatformId();
                req.newPlayerId = playerId;
                ServerManager.SendRequest(req, (string jsonData) => 
                    {
                        DEBUG_LinkAccountResponse resp = JsonUtility.FromJson<DEBUG_LinkAccountResponse>(jsonData);
                        if (resp.success)
                        {
                            UI.ShowDebugScreen(false);
                            UI.ShowConfirmation(new OkRequest
                                {
                                    title = "Restart",
                                    body = "Please restart the app"
                                });
                        }
                    });
            }
        }

        /// <summary>
        /// Perks are granted on the server only; the confirmation asks for a restart to load them.
        /// </summary>
        void DEBUG_AllPlayerPerks()
        {
            DEBUG_BasicRequest req = new DEBUG_BasicRequest();
            req.function = "DebugService.GiveAllPlayerPerks";
            ServerManager.SendRequest(req, (string jsonData) =>
                {
                    DEBUG_BasicResponse resp = JsonUtility.FromJson<DEBUG_BasicResponse>(jsonData);
                    if (resp.success)
                    {
                        UI.ShowDebugScreen(false);
                        UI.ShowConfirmation(new OkRequest
                            {
                                title = "Restart",
                                body = "Please restart the app"
                            });
                    }
                });
        }

        /// <summary>
        /// Same pattern as the key-item action: server-side change, then close the panel and ask
        /// for a restart.
        /// </summary>
        void DEBUG_Angler()
        {
            DEBUG_BasicRequest req = new DEBUG_BasicRequest();
            req.function = "DebugService.BecomeAnAngler";
            ServerManager.SendRequest(req, DEBUG_AnglerCallback);
        }

        void DEBUG_AnglerCallback(string jsonData)
        {
            DEBUG_BasicResponse resp = JsonUtility.FromJson<DEBUG_BasicResponse>(jsonData);
            if (resp.success)
            {
                UI.ShowDebugScreen(false);
                UI.ShowConfirmation(new OkRequest
                    {
                        title = "Ye Be An Angler!",
                        body = "Now restart because Morgan didn't wanna bother setting up the stuff from the debug menu"
                    });
            }
        }

        /// <summary>
        /// Sets every Character from 0 up to TOTAL to InTown locally before sending, so local NPC
        /// state changes even if the request later fails. The serialized NPC state is sent as the
        /// request's json.
        /// </summary>
        void DEBUG_UnlockTownRequest()
        {
            for (int i = 0; i < (int)Character.TOTAL; i++)
            {
				PlayerManager.npcStateData.UpdateNPCState((Character)i, NPCStateType.InTown);
            }

			string filePathSer = PlayerManager.npcStateData.PrepareAndReturnSerializedJSONString();

            DEBUG_UnlockDashTownRequest req = new DEBUG_UnlockDashTownRequest();
            req.function = "DebugService.UnlockDashTown";
            req.json = filePathSer;
            ServerManager.SendRequest(req, DEBUG_UnlockDashTownResponse);
        }

        void DEBUG_UnlockDashTownResponse(string s)
        {
            DEBUG_BasicResponse resp = JsonUtility.FromJson<DEBUG_BasicResponse>(s);
            if (resp.success)
            {
                UI.ShowDebugScreen(false);

                // On success the RescueDash key item is also added locally with status 0 and
                // flagged new.
                KeyItemInst keyItemInst = new KeyItemInst
                {
                    keyItemId = (int)KeyItems.RescueDash,
                    status = 0,
                    isNew = true,
                    inMerchantShop = false
                };
                PlayerManager.keyItems.AddKeyItemToPlayer(keyItemInst);

                UI.ShowConfirmation(new OkRequest
                    {
                        title = "Everyone Is Saved!",
                        body = "Now as long as the defs have been setup properly you can visit any place in town!"
                    });
            }
        }

        /// <summary>
        /// Hides the debug panel while the share popup is shown and reopens it from the popup's
        /// completion callback.
        /// </summary>
        public void ShareScreenGrabToSocialMedia()
        {
            UI.ShowDebugScreen(false);
            UI.ShowSocialScreenSharePopup(() =>
                {
                    UI.ShowDebugScreen(true);
                });
        }

        /// <summary>
        /// UIProgressBar.current is the slider that fired this handler; its 0..1 value scales to a
        /// threshold of 0 to 0.1, for example 0.25 gives 0.025, shown as "0.025".
        /// </summary>
        public void SetActSpeed()
        {
            Game.def.holdTimeToActThreshold = (UIProgressBar.current.value * .1f);
            ActLabel_UILabel.text = Game.def.holdTimeToActThreshold.ToString("0.000");
        }

        /// <summary>
        /// Same 0.1 scaling as SetActSpeed, applied to the drag distance needed to move.
        /// </summary>
        public void SetDragSwipeSize()
        {
            Game.def.dragToMoveDistance = (UIProgressBar.current.value * .1f);
            DragSizeLabel_UILabel.text = Game.def.dragToMoveDistance.ToString("0.000");
        }

        /// <summary>
        /// Multiplied by 1, so this threshold spans the raw 0..1 slider range.
        /// </summary>
        public void SetAbsoluteMoveThreshold()
        {
            Game.def.absoluteMoveHoldThreshold = (UIProgressBar.current.value * 1);
            AbsoluteMoveLabel_UILabel.text = Game.def.absoluteMoveHoldThreshold.ToString("0.000");
        }

        /// <summary>
        /// Maps the slider to 0 to 5 seconds, for example 0.5 gives 2.5, shown as "2.5s".
        /// </summary>
        public void SetNetworkDelay()
        {
            networkDelay = Mathf.Lerp(0, 5, UIProgressBar.current.value);
            NetworkDebugLabel_UILabel.text = networkDelay.ToString("0.0") + "s";
        }

        public override void Init()
        {
            base.Init();
        }

        public override void Tick(float dt)
        {
            base.Tick(dt);
        }

        /// <summary>
        /// Both transitions wait one frame and finish, so the panel shows and hides without any
        /// animation.
        /// </summary>
        public override IEnumerator TransInCR()
        {
            yield return null;
        }

        public override IEnumerator TransOutCR()
        {
            yield return null;
        }
    }
}
