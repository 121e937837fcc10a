/*
 * Builds inventory pages, turns monster kills into loot, and creates and updates battle effects,
 * all through static state on Game. TryLootDrop rolls several loot tables into the shared
 * currentRewards list and then calls ProcessLootDrops. That method makes droplets locally for
 * droplet rewards, sends the other rewards to the server, and clears the list. Server callbacks
 * later create droplets or queue items through AddLootDrop into pendingLootDrops. Droplets in
 * currentDroplets and effects in _battleEffects are ticked each frame and removed once dead, and
 * the Clear methods empty both lists. SetInvSlots builds pages of five-slot rows and then calls
 * RefreshInvSlotData, which needs those slots to exist.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CALNEVEL.Utils;

using Random = UnityEngine.Random;

namespace CALNEVEL
{
	public partial class Game : Singleton<Game>
	{
		/// <summary>
		/// Rebuilds the inventory UI as numPages pages of rowsPerPage rows, with five slots per
		/// row, so capacity is numPages*rowsPerPage*5. For example, 2 pages of 3 rows give 30
		/// slots, and with 12 items the counter reads "12/30".
		/// </summary>
		public static void SetInvSlots(
			InvSlotsData invSlotData,
			int numPages,
			int rowsPerPage,
			InvSlotsType slotType,
			Action<int> boughtRowCallback,
			Action<int, bool, bool> OnInvSelection,
			Dictionary<int, UISprite> pageBackgroundsByRowCount,
			Action OnLongInvSelection = null
			)
		{
			// A zero or negative page count is raised to 1, so at least one page is always built.
			if (numPages <= 0)
			{
				numPages = 1;
			}
			
			// The selection is cleared because the slots it could point at are rebuilt below.
			invSlotData.selectedSlot = null;
			
			// Runs before the loop, which appends new pages to currentPages and hands
			// totalInvSlots to Populate for every row.
			UI.ResetPagesAndMiniSelections(
				invSlotData.currentPages,
				invSlotData.pageMiniSelections,
				invSlotData.totalInvSlots);
			
			// This text is provisional. RefreshInvSlotData rewrites it from currentPages.Count and
			// invSlotData.rowsPerPage rather than from these arguments.
			invSlotData.pageCount.text = invSlotData.currentItems.Count + "/" +
									 (numPages * rowsPerPage * 5);

			for (int pageIndex = 0; pageIndex < numPages; ++pageIndex)
			{
				CmpPage<CmpInventoryRow> page = CmpPage<CmpInventoryRow>.Spawn(invSlotData.pageGrid.transform);
				page.index = pageIndex;
				// Keeps each page's hierarchy order equal to its page index, so the page grid lays
				// pages out in order.
				page.transform.SetSiblingIndex(pageIndex);
				invSlotData.currentPages.Add(page);

				// A spawned page may arrive without a row list, so one is created before rows are
				// added.
				if (page.rows == null)
				{
					page.rows = new List<CmpInventoryRow>();
				}
				
				for (int rowIndex = 0; rowIndex < rowsPerPage; ++rowIndex)
				{
					var row = CmpInventoryRow.Spawn(page.grid.transform);

					// Counts rows across pages, not slots. For example, with 3 rows per page, page
					// 1 row 2 gets 1*3+2 = 5.
					int rowItemStartIndex = pageIndex * rowsPerPage + rowIndex;
					
					row.SetData(slotType, rowItemStartIndex, boughtRowCallback);

					page.rows.Add(row);
					
					// Adds five slots under the row's grid. RefreshInvSlotData fills totalInvSlots
					// by index, so item i lands in whichever slot sits at position i of that list.
					CmpInventorySlot.Populate(
						invSlotData.totalInvSlots, 
						row.inventorySlots, 
						row.Grid_T,
						5);

					// Repositioning runs after the slots are added, so the row grid lays out its
					// new children.
					row.Grid_UIGrid.Reposition();
				}
				
				page.grid.Reposition();

				// The background is looked up by rows per page. A missing entry only logs an error
				// and leaves the page's background unchanged.
				if (pageBackgroundsByRowCount.ContainsKey(rowsPerPage))
				{
					page.SetBackground(pageBackgroundsByRowCount[rowsPerPage]);
				}
				else
				{
					TTDebug.LogError("Could not find background ");
				}
			}

			// One mini selection is created per entry in currentPages, counted after this method
			// has added its pages.
			CmpMiniSelection.Populate(invSlotData.pageMiniSelections, invSlotData.miniSelectionGrid, invSlotData.currentPages.Count);

			// Must run after the rows are populated: it assigns item contents to the slots and
			// wires the selection callbacks.
			RefreshInvSlotData(invSlotData, OnInvSelection, OnLongInvSelection);
			
			invSlotData.pageGrid.Reposition();
			// After the final layout pass, the scroll view is clamped to its content and returned
			// to its start position.
			invSlotData.scrollView.RestrictWithinBounds(true);
			invSlotData.scrollView.ResetPosition();
		}

		/// <summary>
		/// Walks every slot, not every item. Slots past the item count get null and show empty. For
		/// example, with 30 slots and 12 items, slots 0–11 are filled and 12–29 are cleared.
		/// Callbacks are rebound on every refresh.
		/// </summary>
		public static void RefreshInvSlotData(InvSlotsData invSlotData, Action<int, bool, bool> OnInvSelection,
			Action OnLongSelection = null)
		{
			for (int itemIndex = 0; itemIndex < invSlotData.totalInvSlots.Count; ++itemIndex)
			{
				IInventoryItem itemToDisplay = itemIndex < invSlotData.currentItems.Count ? 
					invSlotData.currentItems[itemIndex] : null;
				
				invSlotData.totalInvSlots[itemIndex].SetContent(
					itemToDisplay,
					PlayerManager.CurrentClassInst);
			}
			
			UI.SetPagesCallBacks(invSlotData.totalInvSlots, OnInvSelection, OnLongSelection);
			invSlotData.pageCount.text = invSlotData.currentItems.Count + "/" 
										 + (invSlotData.currentPages.Count 
										    * invSlotData.rowsPerPage 
										    * 5);
		}

		/// <summary>
		/// Rolls every table that applies to this kill into currentRewards, then resolves them
		/// immediately. Without lootTableData nothing is rolled or processed.
		/// </summary>
		public static void TryLootDrop(Player player, Monster monster, DamageData damageCausingDeath, int areaId)
		{
			if (lootTableData == null) return;
			
			MonsterDef monsterDef = monster.monsterDef;
			Vector2 monsterPos = monster.hitEffectTransform.position;
			MonsterTierValues monsterValuesForTier = DefManager.GetMonsterValuesForTier(monsterDef.tier);
			// True when the player's level exceeds the monster's by less than the threshold. For
			// example, with a threshold of 5 and a level 20 player, a level 16 monster gives 4
			// (true) and a level 15 monster gives 5 (false). Monsters above the player's level
			// give a negative gap and always pass.
			bool isSameLevelLootDrop = Game.player.GetLevel() - monster.level < def.MonsterLevelLootDropThreshold;
			// A single tier roll is made and shared by every table rolled below.
			bool monsterLootDropRoll = monsterValuesForTier.rollChance.PassesRandomRoll(); 
			
			LootTable gearTable = null;
			// Because && short-circuits, the player's gear ticker is rolled only after the level
			// check and tier roll pass. Success builds a gear table for the tier and player level
			// and resets the ticker to 0.
			if (isSameLevelLootDrop && monsterLootDropRoll && player.gearDropTicker.PassesRandomRoll())
			{
				gearTable =
					lootTableData.GenerateLootTableForMonsterTierAndPlayerLevel(monsterDef.tier, player.GetLevel());
				
				player.gearDropTicker = 0f;
			}
			
			LootTable itemDropTable = lootTableData.itemTablesOfMonsterRarity[monsterDef.rarity];
			LootTable dropletDropTable = lootTableData.dropletTablesOfMonsterRarity[monsterDef.rarity];

			// gearTable stays null when the gear conditions fail, and it is still passed to
			// TableRoll.
			lootTableData.TableRoll(gearTable,
				ref currentRewards, player, monsterDef, damageCausingDeath, 
				isSameLevelLootDrop, monsterLootDropRoll);
			
			lootTableData.TableRoll(itemDropTable, 
				ref currentRewards, player, monsterDef, damageCausingDeath, 
				isSameLevelLootDrop, monsterLootDropRoll);
			
			// The droplet table is rolled DropletRolls times. It passes true in place of
			// isSameLevelLootDrop, so the level gap does not gate droplets.
			for (int c = monsterDef.DropletRolls, i = 0; i < c; i++)
			{
				lootTableData.TableRoll(dropletDropTable, 
					ref currentRewards, player, monsterDef, damageCausingDeath, 
					true, monsterLootDropRoll);
			}

			List<LootTable> lootTablesForEnemy = null;
			// Enemy-specific tables are rolled only when the monster's id has an entry.
			if (lootTableData.enemyTablesById.TryGetValue(monsterDef.id, out lootTablesForEnemy))
			{
				lootTableData.TablesRoll(lootTablesForEnemy,
					ref currentRewards, player, monsterDef, damageCausingDeath, 
					isSameLevelLootDrop, monsterLootDropRoll);
			}

			List<LootTable> lootTablesForArea = null;
			// Area tables need a current area and a non-null dictionary. The key comes from
			// player.currentArea, not from the areaId argument.
			if (player.currentArea != null
				&& lootTableData.areaTablesById != null
                && lootTableData.areaTablesById.TryGetValue(player.currentArea.id, out lootTablesForArea))
			{
				lootTableData.TablesRoll(lootTablesForArea,
					ref currentRewards, player, monsterDef, damageCausingDeath, 
					isSameLevelLootDrop, monsterLootDropRoll);
			}

			// monsterPos is a Vector2 taken from the hit-effect transform, so the spawn position
			// passed on has z = 0.
			ProcessLootDrops(monsterPos, areaId);
		}

		/// <summary>
		/// Dispatches each accumulated reward by kind, then empties currentRewards so the next roll
		/// starts fresh. Server-bound rewards finish in their response callbacks after this
		/// returns.
		/// </summary>
		public static void ProcessLootDrops(Vector3 spawnPosition, int areaId, bool ignoreLevelOffset = false, bool fromLevelUp = false)
		{
			for (int i = 0; i < currentRewards.Count; ++i)
			{
				Item reward = currentRewards[i];

				// A specific-type reward takes priority over its type and is never insta-grabbed
				// from here.
				if (reward.useSpecificType)
				{
					CheckServerForSpecificDrop(spawnPosition, reward, false);
					continue;
				}
				
				switch (reward.type)
				{
					case LootItemTypes.smDropletHP:
					case LootItemTypes.smDropletAP:
					case LootItemTypes.smDropletSuper:
					case LootItemTypes.lgDropletHP:
					case LootItemTypes.lgDropletAP:
					case LootItemTypes.lgDropletSuper:
					case LootItemTypes.goldDroplet:
					case LootItemTypes.appleDroplet:
					case LootItemTypes.smDropletEXP:
					case LootItemTypes.lgDropletEXP:
						// Droplet kinds are created locally with no server call.
						CreateDroplet(spawnPosition, reward.type, areaId);
						break;
					case LootItemTypes.gearCommon:
					case LootItemTypes.gearMagic:
					case LootItemTypes.gearRare:
					case LootItemTypes.gearMythic:
					case LootItemTypes.gearLegendary:
						// Gear rarities carry the level-offset and level-up flags to the server
						// request.
						CheckServerForGearDrop(spawnPosition, reward.type, ignoreLevelOffset, fromLevelUp); //Gear drops go to server to check for drops
						break;
					case LootItemTypes.randomCommonItem:
					case LootItemTypes.randomMagicalItem:
					case LootItemTypes.randomRareItem:
					case LootItemTypes.randomMythicItem:
					case LootItemTypes.randomLegendaryItem:
						// Random tier items are requested by rarity only. A successful result is
						// queued as a loot drop rather than spawned as a droplet.
						CheckServerForRandomItemInTier(reward.type);
						break;
					case LootItemTypes.None:
						break;
				}
			}

			// Cleared only after every reward is dispatched. Kinds not named in the switch are
			// dropped silently here.
			currentRewards.Clear();
		}

		/// <summary>
		/// Ticks live droplets and removes dead ones. Decrementing both i and c keeps the index on
		/// the element that shifted down and the bound on the new length. For example, with 3
		/// droplets and index 1 dead, i goes back to 0 and then up to 1, now the former index 2,
		/// and c becomes 2. Because c is read once, droplets added during a tick wait until the
		/// next call.
		/// </summary>
		public static void UpdateLootDroplets(float dt)
		{
			for (int i = 0, c = currentDroplets.Count; i < c; ++i)
			{
				LootDroplet droplet = currentDroplets[i];

				if (droplet.state == LootDropletState.Dead)
				{
					// Detached from its parent before cleanup and despawn so it is not left under
					// the map hierarchy.
					droplet.Droplet_T.parent = null;
					droplet.Cleanup();
					ObjectPooling.Despawn(droplet);
					currentDroplets.RemoveAt(i);
					--i;
					--c;
				}
				else
				{
					droplet.Tick(dt);
				}
			}
		}

		/// <summary>
		/// Despawns every droplet without the Cleanup call or parent detach that the per-frame
		/// removal path performs.
		/// </summary>
		public static void ClearDroplets()
		{
			for (int i = 0; i < currentDroplets.Count; ++i)
			{
				var droplet = currentDroplets[i];
				ObjectPooling.Despawn(droplet);
			}

			currentDroplets.Clear();
		}
		
		private static void CheckServerForRandomItemInTier(LootItemTypes itemDropType)
		{
			// Maps the loot item kind to a rarity that the server picks an item from.
			Rarity rarity = LootTableData.GetRarityForLootItemType(itemDropType);
			var req = new CheckForRandomRarityItemDropRequest
			{
				function = "BattleService.CheckForRandomTierItemDrop",
				rarity = rarity
			};
			ServerManager.SendRequest(req, CheckForRandomItemTierDropResponseCallback);
		}
		
		/// <summary>
		/// Only a successful response queues the item. A failed response is ignored.
		/// </summary>
		private static void CheckForRandomItemTierDropResponseCallback(string jsonData)
		{
			var response = JsonUtility.FromJson<CheckForRandomRarityItemDropResponse>(jsonData);

			if (response.success)
			{
				AddLootDrop(response.item);
			}
		}
		
		private static void CheckServerForChestDrop(
			Vector3 spawnPosition,
			LootItemTypes gearDropType,
			int areaId,
			bool ignoreLvlOffset = false,
			bool fromLevelUp = false)
		{
		}

		/// <summary>
		/// Checks locally that the definition exists, and returns with no request if it does not.
		/// Specific types not in the switch skip this check. Owned key items and tools also stop
		/// here, so the server is never asked for them. On success the callback builds a droplet
		/// and can grab it at once.
		/// </summary>
		public static void CheckServerForSpecificDrop(Vector3 spawnPosition, Item item, bool instaGrab = false, bool forceShow = false)
		{
			switch (item.specificType)
			{
				case LootItemSpecificType.Tool:
				{
					ToolDef def = DefManager.GetToolDef(item.specificId);

					if (def == null) return;
				}
					break;
				case LootItemSpecificType.KeyItem:
				{
					KeyItemDef def = DefManager.GetKeyItemDef(item.specificId);

					if (def == null) return;
				}
					break;
				case LootItemSpecificType.Gear:
				{
					GearDef def = DefManager.GetGearDef(item.specificId);

					if (def == null) return;
				}
					break;
				case LootItemSpecificType.Item:
				{
					ItemDef def = DefManager.GetItemDef(item.specificId);

					if (def == null) return;
				}
					break;
			}

			//Key items we check on client to halt duplicates
			if (item.specificType == LootItemSpecificType.KeyItem 
			    && PlayerManager.keyItems.GetInst(item.specificId) != null)
			{
				return;
			}

			//Tools are checked here to halt duplicates
			if (item.specificType == LootItemSpecificType.Tool 
			    && PlayerManager.GetToolInst(item.specificId) != null )
			{
				return;
			}
			
			// The area, level and class come from the static player. A count of zero or below is
			// sent as 1.
			var req = new CheckForSpecificDropRequest
			{
				function = "BattleService.CheckForSpecificDrop",
				specificType = item.specificType,
				areaId = player.currentArea.id,
				playerLevel = player.GetLevel(),
				classDefId = player.ClassInst.classDefId,
				specificCount = Mathf.Max(1, item.specificCount),
				specificId = item.specificId
			};

			ServerManager.SendRequest(req, (string jsonData) =>
			{
				var response = JsonUtility.FromJson<CheckForSpecificDropResponse>(jsonData);

				LootDroplet droplet = null;

				if (response.success)
				{
					// The droplet uses the area id returned by the server, not one known on the
					// client.
					int dropAreaId = response.areaId;
					
					switch (response.specificType)
					{
						case LootItemSpecificType.Gear:
							// The gear is initialized before its droplet is built.
							response.gear.Initialize();
							droplet = CreateGearDroplet(spawnPosition, response.gear, dropAreaId); 
							currentStats.sessionStats.gearFound++;
							break;
						case LootItemSpecificType.Tool:
							ToolDef def = DefManager.GetToolDef(response.specificId);
							// The tool definition is looked up again on response. A missing
							// definition produces no droplet, and a found one yields a level 1
							// tool with the definition's default mod.
							if (SanityCheck(def != null))
							{
								ToolInst toolInstFromServer = new ToolInst
								{
									toolDefId = response.specificId,
									level = 1,
									isNew = true,
									equippedModDefId = def.DefaultModDefId
								};
						
								droplet = CreateGenericDroplet(spawnPosition, 
									toolInstFromServer, 
									LootItemTypes.toolDroplet, 
									dropAreaId, 
									false);
							}
							break;
						case LootItemSpecificType.KeyItem:
							KeyItemInst keyItemInstFromServer = new KeyItemInst
							{
								keyItemId = response.specificId,
								isNew = true
							};
							// Only key-item droplets receive forceShow. Every other type passes
							// false.
							droplet = CreateGenericDroplet(
								spawnPosition, 
								keyItemInstFromServer, 
								LootItemTypes.keyItemDroplet, 
								dropAreaId, forceShow);
							break;
						case LootItemSpecificType.Item:
							ItemInst itemInstFromServer = new ItemInst
							{
								itemDefId = response.specificId,
								count = response.specificCount,
								isNew = true
							};
							droplet = CreateGenericDroplet(spawnPosition, 
								itemInstFromServer, 
								LootItemTypes.itemDroplet, 
								dropAreaId, false);
							break;
					}
				}
				
				// The droplet is grabbed only when one was created. A failed response or a missing
				// tool definition leaves nothing to grab.
				if(droplet != null && instaGrab)
				{
					droplet.HandlePlayerGotDroplet(player);
				}
			});
		}
		
		/// <summary>
		/// Requests a gear roll of the reward's rarity and returns early for Rarity.None. On
		/// success the gear is marked with fromLevelUp and spawned with area id -1. Unlike the
		/// other server checks here, a failure shows the server's error in a confirmation dialog.
		/// </summary>
		private static void CheckServerForGearDrop(Vector3 spawnPosition, LootItemTypes gearDropType, bool ignoreLvlOffset = false, bool fromLevelUp = false)
		{
			Rarity rarity = LootTableData.GetGearRarityForLootItemType(gearDropType);
			
			if (rarity == Rarity.None) { return; }
			
			var req = new CheckForGearDropRequest
			{
				function = "BattleService.CheckForGearDrop",
				rarity = rarity,
				ignoreLevelOffset = ignoreLvlOffset,
				fromLevelUp = fromLevelUp
			};

			ServerManager.SendRequest(req , (string jsonData) =>
			{
				var response = JsonUtility.FromJson<CheckForGearDropResponse>(jsonData);
				
				if (response.success)
				{
					response.gear.Initialize();
					response.gear.fromLevelUp = fromLevelUp;
					CreateGearDroplet(spawnPosition, response.gear, -1);
					currentStats.sessionStats.gearFound++;
				}
				else
				{
					var genericOkRequest = new OkRequest
					{
						title = "Gear Error",
						body = response.errorData.GetMessage()
					};
				  
					UI.ShowConfirmation(genericOkRequest);
				}
			});
		}

		/// <summary>
		/// Marks the chest type pending before the request. Only a successful response clears the
		/// mark, stores the chest and plays its UI animation. On failure the callback does nothing,
		/// so the pending mark remains.
		/// </summary>
		public static void CheckServerForMysteryChestDrop(MysteryChestType type, Vector3 startPos)
		{
			PlayerManager.MarkPendingMysteryChest(type);
			
			var req = new CheckForMysteryChestDropRequest
			{
				function = "BattleService.CheckForMysteryChestDrop",
				type = type
			};

			ServerManager.SendRequest(req , (string jsonData) =>
			{
				var response = JsonUtility.FromJson<CheckForMysteryChestDropResponse>(jsonData);

				if (response.success)
				{
					PlayerManager.RemovePendingMysteryChest(type);
					PlayerManager.AddMysteryChest(response.mysteryChest);
					CmpUIAnim.SpawnMysteryChest(response.mysteryChest, startPos);
				}
			});
		}

		/// <summary>
		/// Initializes the drop before queuing it, and records it in session stats only when a
		/// stats object exists.
		/// </summary>
		public static void AddLootDrop(ILootDrop lootDrop)
		{
			lootDrop.Initialize();
			pendingLootDrops.Enqueue(lootDrop);
			
			if (currentStats != null)
			{
				currentStats.AddLoot(lootDrop);
				currentStats.AddNewLoot(lootDrop);
			}
		}

		/// <summary>
		/// Creates monster-sourced effects. Types not listed are ignored.
		/// </summary>
		public static void SpawnEnemyBattleEffect(BattleEffectType type, int level, Monster monsterSource, DamageData baseDamageData, Vector2 targetPosition)
		{
			switch (type)
			{
				case BattleEffectType.MonsterLightning:
					_battleEffects.Add(new MonsterLightningBolt(monsterSource, level, targetPosition, baseDamageData));
					break;
				case BattleEffectType.MonsterLunarBeam:
					_battleEffects.Add(new MonsterLunarBeam(monsterSource, level, baseDamageData, targetPosition));
					break;
			}
		}

		/// <summary>
		/// Most types are constructed and added directly. Excalibur, ShadowSoldier and both Grand
		/// Finale types go through the helpers below, which add to the same list. target defaults
		/// to null and is used only by ShadowSoldier and GrandFinaleEnemyEffect. Types not listed
		/// do nothing.
		/// </summary>
		public static void SpawnBattleEffect(
			BattleEffectType type,
			Player playerSource,
			int level,
			Vector3 targetPosition,
			bool fromWeaponSpecial = false,
			Monster target = null)
		{
			switch (type)
			{
				case BattleEffectType.Dark:
					_battleEffects.Add(new Dark(playerSource, level, targetPosition, fromWeaponSpecial));
					break;
				case BattleEffectType.Explode:
					_battleEffects.Add(new Explode(playerSource, level, targetPosition, fromWeaponSpecial));
					break;
				case BattleEffectType.Ice:
					_battleEffects.Add(new Ice(playerSource, level, targetPosition, fromWeaponSpecial));
					break;
				case BattleEffectType.LightningBolt:
					_battleEffects.Add(new LightningBolt(playerSource, level, targetPosition, fromWeaponSpecial));
					break;
				case BattleEffectType.EarthRupture:
					_battleEffects.Add(new EarthRupture(playerSource, level, targetPosition, fromWeaponSpecial));
					break;
				case BattleEffectType.TombstoneRupture:
					_battleEffects.Add(new TombstoneRupture(playerSource, level, targetPosition, fromWeaponSpecial));
					break;
				case BattleEffectType.LavaGeyser:
					_battleEffects.Add(new LavaGeyser(playerSource, level, targetPosition, fromWeaponSpecial));
					break;
				case BattleEffectType.NagaCurse:
					_battleEffects.Add(new NagaCurse(playerSource, level, targetPosition, fromWeaponSpecial));
					break;
				case BattleEffectType.Meteor:
					_battleEffects.Add(new Meteor(playerSource, level, targetPosition, fromWeaponSpecial));
					break;
				case BattleEffectType.Shock:
					_battleEffects.Add(new Shock(playerSource, level, targetPosition, fromWeaponSpecial));
					break;
				case BattleEffectType.Excalibur:
					SpawnExcalibur(playerSource, level, targetPosition, fromWeaponSpecial);
					break;
				case BattleEffectType.ShadowSoldier:
					SpawnShadowSoldier(playerSource, level, targetPosition, fromWeaponSpecial, target);
					break;
				case BattleEffectType.GrandFinaleEnemyEffect:
					SpawnGrandFinaleEnemyEffect(playerSource, level, target, fromWeaponSpecial);
					break;
				case BattleEffectType.GrandFinale:
					SpawnAetherGrandFinaleEffect(playerSource, level, fromWeaponSpecial);
					break;
				case BattleEffectType.EdgeOfDawn:
					SpawnEdgeOfDawnEffect(playerSource, level, targetPosition, fromWeaponSpecial);
					break;
				case BattleEffectType.RisingSerpents:
					_battleEffects.Add(new RisingSerpent(playerSource, level, targetPosition, fromWeaponSpecial));
					break;
				case BattleEffectType.Sandstorm:
					_battleEffects.Add(new SandStorm(playerSource, level, fromWeaponSpecial));
					break;
				case BattleEffectType.ArcaneStorm:
					// The integer Random.Range excludes its maximum, so the roll is 0–98. That
					// gives three bands of 33 values: 0–32 Meteor, 33–65 LightningBolt and 66–98
					// Ice. The recursive call does not pass a target.
					int randomRoll = Random.Range(0, 99);

					if (randomRoll < 33)
					{
						SpawnBattleEffect(BattleEffectType.Meteor, playerSource, level, targetPosition, fromWeaponSpecial);
					}
					else if (randomRoll < 66)
					{
						SpawnBattleEffect(BattleEffectType.LightningBolt, playerSource, level, targetPosition, fromWeaponSpecial);
					}
					else
					{
						SpawnBattleEffect(BattleEffectType.Ice, playerSource, level, targetPosition, fromWeaponSpecial);
					}
					break;
			}
		}

		public static void SpawnChainLightning(
			Player playerSource,
			int level,
			Vector3 startPosition,
			Vector3 endPosition,
			Monster targetMonster,
			bool fromWeaponSpecial
			)
		{
			_battleEffects.Add(new ChainLightning(playerSource, level, startPosition, endPosition, targetMonster, fromWeaponSpecial));
		}

		public static void SpawnSpikeShield(Player playerSource, int level, bool fromWeaponSpecial = false)
		{
			_battleEffects.Add(new SpikedShield(playerSource, level, fromWeaponSpecial));
		}

		public static void SpawnBlackHole(Player playerSource, int level, bool fromWeaponSpecial)
		{
			_battleEffects.Add(new BlackHole(playerSource, level, fromWeaponSpecial));
		}

		public static void SpawnNightmaresEmbrace(Player playerSource, int level, bool fromWeaponSpecial)
		{
			_battleEffects.Add(new NightmaresEmbrace(playerSource, level, fromWeaponSpecial));
		}

		public static void SpawnEndlessStrikes(Player playerSource, Monster targetMonster, int level, bool fromWeaponSpecial = false)
		{
			_battleEffects.Add(new EndlessStrike(playerSource, level, targetMonster, fromWeaponSpecial));
		}

		public static void SpawnSolarFlare(Player playerSource, Monster targetMonster, int level, bool fromWeaponSpecial = false)
		{
			_battleEffects.Add(new SolarFlare(playerSource, targetMonster, level, fromWeaponSpecial));
		}

		public static void SpawnExcalibur(Player playerSource, int level, Vector3 targetPosition, bool fromWeaponSpecial)
		{
			_battleEffects.Add(new Excalibur(playerSource, level, targetPosition, fromWeaponSpecial));
		}

		public static void SpawnShadowSoldier(Player playerSource, int level, Vector3 targetPosition, bool fromWeaponSpecial, Monster targetMonster)
		{
			_battleEffects.Add(new ShadowSoldier(playerSource, level, targetPosition, targetMonster, fromWeaponSpecial));
		}

		public static void SpawnAzure(Player playerSource, int level, bool fromWeaponSpecial)
		{
			_battleEffects.Add(new Azure(playerSource, level, fromWeaponSpecial));
		}

		public static void SpawnStaticShock(Player playerSource, int level, bool fromWeaponSpecial = false)
		{
			_battleEffects.Add(new StaticShock(playerSource, level, fromWeaponSpecial));
		}

		public static void SpawnBrillianceMantle(Player playerSource, int level, bool fromWeaponSpecial)
		{
			_battleEffects.Add(new BrillianceMantle(playerSource, level, fromWeaponSpecial));
		}

		public static void SpawnQuake(Player playerSource, int level, int numRuptures, bool fromWeaponSpecial = false)
		{
			_battleEffects.Add(new Quake(playerSource, level, numRuptures, fromWeaponSpecial));
		}

		public static void SpawnTombstone(Player playerSource, int level, int count, bool fromWeaponSpecial = false)
		{
			_battleEffects.Add(new Tombstone(playerSource, level, count, fromWeaponSpecial));
		}

		public static void SpawnZephyr(int level, bool fromWeaponSpecial = false)
		{
			ZephyrData data = def.battleEffectDefs.zephyrData;
			// Grows linearly with level from the base. For example, base 2 and growth 0.5 at level
			// 4 give 2 + RoundToInt(1.5) = 2 + 2 = 4, and level 1 always gives the base.
			int spawnCount = data.spawnCountBase + Mathf.RoundToInt((level - 1) * data.spawnCountGrowth);
			List<Monster> phantomesWind = null;
			ActorFactory.TryGetActiveMonsterCollection(ref phantomesWind, (monster) =>
			{
				return monster.IsAlive();
			});

			Vector2 playerPos = player.CenterPos;

			// Living monsters are sorted farthest first, so the spawn count covers the most
			// distant ones. Every Zephyr uses the static player as its source.
			phantomesWind = phantomesWind.OrderByDescending(monster => Vector2.Distance(playerPos, monster.Position)).ToList();

			for(int i = 0; i < phantomesWind.Count && i < spawnCount; i++)
			{
				Monster m = phantomesWind[i];
				if(m.IsAlive())
				{
					_battleEffects.Add(new Zephyr(player, level, Vector2.zero, m, fromWeaponSpecial));
				}
			}
		}

		public static void SpawnFinalBough(int level)
		{
			// Targets every on-screen monster, nearest first.
			List<Monster> closestMonsters = ActorFactory.currentOnScreenMonsters
															.OrderBy(m => Vector2.Distance(m.Position, player.transform.position))
															.ToList();
			for (int i = 0; i < closestMonsters.Count; i++)
			{
				Monster monster = closestMonsters[i];
				// Staggered by i times spawnDelay; for example, a 0.1 delay fires at 0, 0.1 and
				// 0.2 seconds. Each closure captures its own monster, which is checked again when
				// the call fires because it may have died or been removed.
				DelayedFunction(() =>
				{
					if (monster != null && monster.IsAlive())
					{
						_battleEffects.Add(new FinalBough(player, level, Vector2.zero, monster, false));
					}
				}, i * def.battleEffectDefs.finalBoughData.spawnDelay);
			}
		}

		public static void SpawnEarthSpikes(Player playerSource, int level, int spikeCount, bool fromWeaponSpecial)
		{
			// The first spike sits ahead of the player by the current velocity plus 0.5, and then
			// one more spike spacing. For example, distance 3 with velocity 0.2 gives 4.7, then
			// 5.7 and so on.
			float currentSectionDistance = playerSource.distanceOnSection + playerSource.finalVelocity + .5f;
			float spikeDistance = 1f;
			currentSectionDistance += spikeDistance; //Don't start on player
			MapSection section = playerSource.onSection;
			for (int i = 0; i < spikeCount;  i++)
			{
				Vector3 spikePos;
				float ipTime = 0f;
				var playerLane = playerSource.currentLane;
				Map.PlayerPathPosition(section, playerLane, playerLane,
					currentSectionDistance, out ipTime, out spikePos, 0);

				currentSectionDistance += spikeDistance;
				// Once interpolation reaches the end of the section, the distance restarts at 0.
				// The section is then re-derived from the spike's position, so the next spike
				// continues on the section the last one landed in.
				if (ipTime >= 1)
				{
					currentSectionDistance = 0;
				}

				section = Map.GetCurrentSection(spikePos);
				// spikePos is declared inside the loop, so each delayed spawn keeps its own
				// position. The spikes appear 0.1 s apart.
				DelayedFunction(() =>
				{
					_battleEffects.Add(new EarthSpike(playerSource, level, spikePos, fromWeaponSpecial));
				}, .1f * i);
			}
			
			// The sound plays once, straight away, not once per delayed spike.
			Audio.PlaySound(SoundFXType.BattleSpikeAppear);
		}

		public static void SpawnLunarBeam(Player playerSource, int level, Vector3 pos, Monster monster, bool isWeaponSpecial = false)
		{
			_battleEffects.Add(new LunarBeam(playerSource, level, pos, monster, isWeaponSpecial));
		}

		public static void SpawnGrandFinaleWeaponSpecial(Player playerSource, int level, bool fromWeaponSpecial)
		{
			_battleEffects.Add(new GrandFinaleWeaponSpecial(playerSource, level, fromWeaponSpecial));
		}

		public static void SpawnWildGrowthWeaponSpecial(Player playerSource, int level, bool fromWeaponSpecial)
		{
			_battleEffects.Add(new WildGrowthWeaponSpecial(playerSource, level, fromWeaponSpecial));
		}

		public static void SpawnGrandFinaleEnemyEffect(Player playerSource, int level, Monster targetMonster, bool fromWeaponSpecial)
		{
			_battleEffects.Add(new GrandFinaleEnemyEffect(playerSource, level, targetMonster, fromWeaponSpecial));
		}

		public static void SpawnWildGrowthEnemyEffect(Player playerSource, int level, Monster targetMonster, bool fromWeaponSpecial)
		{
			_battleEffects.Add(new WildGrowthEnemyEffect(playerSource, level, targetMonster, fromWeaponSpecial));
		}

		public static void SpawnAetherGrandFinaleEffect(Player playerSource, int level, bool fromWeaponSpecial)
		{
			_battleEffects.Add(new AetherGrandFinale(playerSource, level, fromWeaponSpecial));
		}

		public static void SpawnEdgeOfDawnEffect(Player playerSource, int level, Vector3 targetPosition, bool fromWeaponSpecial)
		{
			_battleEffects.Add(new EdgeOfDawn(playerSource, level, targetPosition, fromWeaponSpecial));
		}

		public static void SpawnVigilanteBattleEffect(Player playerSource, int level, Monster targetMonster, bool fromWeaponSpecial)
		{
			_battleEffects.Add(new VigilanteEffect(playerSource, level, targetMonster, fromWeaponSpecial));
		}

		/// <summary>
		/// Ticks each effect before checking whether it died. The decrement stops the shifted
		/// element from being skipped. Count is read on every pass, so effects added during a tick
		/// are ticked in the same frame.
		/// </summary>
		static void UpdateBattleEffects(float dt)
		{
			for (int i = 0; i < _battleEffects.Count; ++i)
			{
				BattleEffect battleEffect = _battleEffects[i];
				battleEffect.Tick(dt);

				if (battleEffect.dead)
				{
					battleEffect.Cleanup();
					_battleEffects.RemoveAt(i);
					--i;
				}
			}
		}

		/// <summary>
		/// Every effect gets Cleanup before the list is emptied, whether it is dead or not.
		/// </summary>
		static void ClearBattleEffects()
		{
			for (int i = 0; i < _battleEffects.Count; ++i)
			{
				BattleEffect battleEffect = _battleEffects[i];
				battleEffect.Cleanup();
			}
			
			_battleEffects.Clear();
		}
		
		public static void PlayHitEffectOnActor(DamageData damageData, Vector3 position, Vector3 offset, float randomSpawnRadius, Actor owner)
		{
			// The random offset within the radius changes only x and y, so the z offset is kept.
			Vector2 randomOffset = Random.insideUnitCircle * randomSpawnRadius;
			offset.x += randomOffset.x;
			offset.y += randomOffset.y;
			var effect = CreateGenEffect(position + offset, damageData.GetHitEffectType(), 
				damageData.GetHitEffectPaletteVariation());
		}

		/// <summary>
		/// Each particle spawns at a random point within the radius of startPos and moves directly
		/// away from fromPoint. With randomizeDecel, deceleration is drawn from [decel/2, decel],
		/// for example 0.4–0.8 for the default.
		/// </summary>
		public static void CreateLargeDustParticles(int count, Vector2 startPos, Vector2 fromPoint, float randomSpawnRadius = 1f, float speed = 30f,
			float decel = 0.8f, bool randomizeDecel = true)
		{
			for (int i = 0; i < count; i++)
			{
				Vector2 randomOffset = Random.insideUnitCircle * randomSpawnRadius;

				Vector2 edgePos = startPos + randomOffset;

				Vector2 vel = (edgePos - fromPoint).normalized;

				GenEffect dust = CreateGenEffect(edgePos, GenEffectType.LargeDust);
				dust.SetVelocity(vel * speed, randomizeDecel ? Random.Range(decel / 2, decel) : decel);
			}
		}

		public static void CreateGenEffectCirclePoof(Vector2 center, GenEffectPoofArgs args)
		{
			// The integer Random.Range excludes countMax. For example, a range of 3 to 6 yields 3,
			// 4 or 5 particles.
			int count = Random.Range(args.countMin, args.countMax);
			center = center.AddOffset(args.offset);
			
			for (int i = 0; i < count; i++)
			{
				Vector2 edgePos = center.RandomCircleOffset(args.minRadius, args.maxRadius);

				// Each particle moves outward from the offset center toward its own spawn point.
				Vector2 vel = (edgePos - center).normalized;

				GenEffect genPoof = CreateGenEffect(edgePos, args.type, -1,
					null, 1f, null, Utils.Random.Bool());
				
				genPoof.SetVelocity(vel * args.speed, Random.Range(args.decelMin, args.decelMax));
			}
		}

		public static void PlayHitEffect(DamageData damageData, Vector3 position)
		{
			var effect = CreateGenEffect(position, damageData.GetHitEffectType(), damageData.GetHitEffectPaletteVariation());
		}

		public static GenEffect CreateRandomRock(Vector3 position)
		{
			// The integer Random.Range excludes Length, so the index stays inside rockTypes.
			return CreateGenEffect(position, GenEffectDef.rockTypes[Random.Range(0, GenEffectDef.rockTypes.Length)]);
		}
		
		/// <summary>
		/// Each lane (left, centre, right) is picked with a coin flip, and at most two are taken,
		/// so never all three. If none is picked, Random.Range(0, 2) chooses the left or center
		/// lane. Every landing point is shifted 0.5 down from its lane.
		/// </summary>
		public static IEnumerator FallingRocksCR(Func<bool, DamageData> getDamageDataFunc, bool canBlock, Monster monster)
		{
			float shadowSpawnWaitTime = .2f;
			float rockSpawnWaitTime = .2f;
			int selectionCount = 3;
			Vector3 rockOffset = new Vector3(0, -.5f);
			List<Vector3> landingPositions = new List<Vector3>();
			player.GetPlayerLanePositions(out Vector3 leftWorldPos, out Vector3 centerWorldPos, out Vector3 rightWorldPos);
			Vector3[] selectionPos = { leftWorldPos, centerWorldPos, rightWorldPos};
			int trueSelections = 0;
			for (int i = 0; i < selectionCount && trueSelections < 2; i++)
			{
				if (Utils.Random.Bool())
				{
					trueSelections++;
					landingPositions.Add(selectionPos[i].AddOffset(rockOffset));
				}
			}

			if (trueSelections == 0)//A rock should always hit you
			{
				int randomPos = Random.Range(0, selectionCount - 1);
				landingPositions.Add(selectionPos[randomPos].AddOffset(rockOffset));
			}
			
			for (int i = 0; i < landingPositions.Count; i++)
			{
				// Damage data is built separately for each rock from canBlock. Rocks are started
				// rockSpawnWaitTime apart, and shadowSpawnWaitTime is passed to each rock's own
				// coroutine.
				StartCR(FallingRockCR(landingPositions[i], monster, getDamageDataFunc(canBlock), shadowSpawnWaitTime));
				yield return new WaitUntil(rockSpawnWaitTime, NotPaused);
			}
		}
	}
}
