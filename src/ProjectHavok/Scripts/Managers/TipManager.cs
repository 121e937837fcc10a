/*
 * Keeps a table of tutorial tip definitions and runs one guided tip at a time. Init stores the
 * player's per-tip state list and builds the definition table, and it must run before any other
 * member. Check starts CheckCR, which checks a single active-tip slot and the saved state, then
 * shows the tip's intro dialog. For tip types that have a scripted sequence, it then walks the
 * player through screens with the guide hand. Finally it marks the tip Seen and saves. The query
 * methods read the same shared state list and active slot.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace CALNEVEL
{
    /// <summary>
    /// Holds one tip's data: the intro dialog tokens, the speaking character, the flags read by
    /// CheckCR, and its type, which Init sets to the tip's index in the table.
    /// </summary>
    [System.Serializable]
    public class TipDef
    {
        public TipType type;
        public TipFlags flags;
        public string[] introTokens;
        public Character introCharacter;

        /// <summary>
        /// Prints only the type name.
        /// </summary>
        public override string ToString()
        {
            return type.ToString();
        }
    }

    public static class TipManager
    {
        #region Instance Definition and Serialized Data
        /// <summary>
        /// Per-tip state indexed by (int)TipType. It is the list reference handed to Init, so
        /// CheckCR and Reset write into the caller's list.
        /// </summary>
        static List<TipState>   playerTips;
        /// <summary>
        /// Type of the tip whose sequence is running, or null when none is. It works as a
        /// one-at-a-time lock for CheckCR.
        /// </summary>
        static TipType?         activeTipType;
        /// <summary>
        /// Definition table indexed by (int)TipType. After Init, every slot holds a TipDef.
        /// </summary>
        static TipDef[]         tipData;

        public static void Init(List<TipState> playerTipList)
        {
            playerTips = playerTipList;

            // The 29 slots cover TipType values 0 to 28. Slots not assigned below get an empty
            // TipDef in the loop at the end.
            tipData = new TipDef[29];

            tipData[7] = new TipDef
            {
                introTokens = new string[]
                {
                    "tip_7_body_0",
                    "tip_7_body_1"
                },
                introCharacter = Character.Ember
            };
            tipData[8] = new TipDef
            {
                introTokens = new string[]
                {
                    "tip_8_body_0",
                    "tip_8_body_1"
                },
                introCharacter = Character.Adelyn
            };

            tipData[9] = new TipDef
            {
                introTokens = new string[]
                {
                    "tip_9_body_0",
                    "tip_9_body_1"
                },
                introCharacter = Character.Mixy
            };

            tipData[10] = new TipDef
            {
                introTokens = new string[]
                {
                    "tip_10_body_0",
                    "tip_10_body_1"
                },
                introCharacter = Character.Moxy
            };

            tipData[11] = new TipDef
            {
                introTokens = new string[]
                {
                    "tip_11_body_0",
                    "tip_11_body_1"
                },
                introCharacter = Character.Halmon
            };

            tipData[12] = new TipDef
            {
                introTokens = new string[]
                {
                    "tip_12_body_0",
                    "tip_12_body_1",
                    "tip_12_body_2"
                },
                introCharacter = Character.Gus
            };

            tipData[13] = new TipDef
            {
                introTokens = new string[]
                {
                    "tip_13_body_0"
                },
                introCharacter = Character.Ember
            };



            tipData[15] = new TipDef
            {
                introTokens = new string[]
                {
                    "tip_15_body_0",
                    "tip_15_body_1"
                },
                introCharacter = Character.Rydian
            };
            tipData[16] = new TipDef
            {
                introTokens = new string[]
                {
                    "tip_16_body_0"
                },
                introCharacter = Character.Adelyn
            };

            tipData[17] = new TipDef
            {
                introTokens = new string[]
                {
                    "tip_17_body_0"
                },
                introCharacter = Character.Adelyn
            };

            tipData[18] = new TipDef
            {
                introTokens = new string[]
                {
                    "tip_18_body_0"
                },
                introCharacter = Character.Adelyn
            };

            tipData[19] = new TipDef
            {
                introTokens = new string[]
                {
                    "tip_19_body_0"
                },
                introCharacter = Character.Gus
            };

            tipData[20] = new TipDef
            {
                introTokens = new string[]
                {
                    "tip_20_body_0"
                },
                introCharacter = Character.Gus
            };

            tipData[21] = new TipDef
            {
                introTokens = new string[]
                {
                    "tip_21_body_0"
                },
                introCharacter = Character.Gus
            };

            tipData[22] = new TipDef
            {
                introTokens = new string[]
                {
                    "tip_22_body_0"
                },
                introCharacter = Character.Gus
            };

            tipData[23] = new TipDef
            {
                introTokens = new string[]
                {
                    "tip_23_body_0"
                },
                introCharacter = Character.Ember
            };

            // Only a character is set here, so introTokens stays null and CheckCR shows no intro
            // dialog for this tip.
            tipData[24] = new TipDef
            {
                introCharacter = Character.Ember
            };

            // Fill in their types for all of them
            for (int i = 0; i < tipData.Length; ++i)
            {
                // Each slot's type comes from its index, so slot 12 gets (TipType)12. The entries
                // above rely on this rather than setting type themselves.
                TipType currType = (TipType)i;
                TipDef currDef = tipData[i];

                // Unassigned slots, such as 14 or 25 to 28, get a blank def, so GetDef returns a
                // def for every in-range index.
                if(currDef == null)
                {
                    currDef = new TipDef();
                    tipData[i] = currDef;
                }

                currDef.type = currType;
            }
        }
        #endregion

        /// <summary>
        /// Returns at once, because the sequence runs as a coroutine through Game.Run. forceShow
        /// replays a tip already seen, and context carries the object the sequence points at.
        /// </summary>
        public static void Check(TipType tipType, bool forceShow = false, object context = null)
        {
            Game.Run(CheckCR(tipType, forceShow, context));
        }

        public static IEnumerator CheckCR(TipType tipType, bool forceShow, object context)
        {
            Debug.Log("Trying to check tip: " + tipType);

            // A tip requested while another is running is dropped, not queued.
            if (activeTipType != null)
                yield break;

            TipDef tip = GetDef(tipType);
            // GetDef returns null only for an out-of-range type.
            if (tip == null)
                yield break;

            // playerTips must hold an entry for every tip type checked, since it is indexed here
            // without a range check.
            bool firstTime              = (playerTips[(int)tipType] == TipState.NotSeen);
            bool repeatedSomewhatOften  = (tip.flags & TipFlags.Repeatable) != 0;

            // A tip plays if it is unseen, flagged Repeatable, or forced. For example, a Seen tip
            // without the flag and with forceShow false exits here.
            if (!firstTime && !repeatedSomewhatOften && !forceShow)
                yield break;

            // The lock is taken before the first yield, so checks that arrive while the dialogs
            // play are turned away by the test above.
            activeTipType = tipType;

            bool markAsSeen = true;

            // The intro dialog, when the def has tokens, plays before any type-specific steps.
            if(!tip.introTokens.IsNullOrEmpty())
            {
                yield return Game.Run(UI.ShowDialogPopupCR(tip.introCharacter, Game.TEXT(tip.introTokens)));
            }

            // Every guide-hand step in the switch uses this same flag.
            GuideHandFlags f = GuideHandFlags.FromCenter;

            // Tip types without a case here end after the intro dialog. If a context check fails
            // inside a case, it breaks out of the switch, and the tip is still marked Seen below.
            switch (tipType)
            {
                case TipType.AbilityUpgrading:
                    {
                        if (!Game.SanityCheck(context is AbilityInst, "Context should specify the ability instance to upgrade"))
                            break;

                        AbilityInst inst = context as AbilityInst;
                        yield return Game.Run(UI.ShowDialogPopupCR(Character.Ember, Game.TEXT("tip_27_body_0")));
                        // Centers the player screen before its current tab is checked and pointed
                        // at.
                        GotoPlayerTab();

                        InnerScreenPlayer cp = InnerScreenPlayer.instance;
                        // The hand points at the abilities tab only when another tab is showing.
                        if (cp.currentTab != InnerScreenPlayer.TabType.Abilities)
                        {
                            // First go to the abilities tab      
                            yield return Game.StartCR(UI.guideHand.PointAt(cp.AbilityTab_T, cp.AbilityTab_T, f));
                        }

                        // Then search for our ability instance in the current item set

                        for (int i = 0; i < cp.cmpInventoryItems.Count; ++i)
                        {
                            CmpInventoryItem item = cp.cmpInventoryItems[i];
                            // Matches on the ability def id, not the instance, and stops at the
                            // first match. If nothing matches, no pointing happens and the closing
                            // dialog still plays.
                            if (item.ability != null && item.ability.availableAbility.abilityDefId == inst.abilityDefId)
                            {
                                yield return Game.StartCR(UI.guideHand.PointAt(item.UpgradeButton_T, item.UpgradeButton_T, f));
                                break;
                            }
                        }

                        yield return Game.StartCR(UI.ShowDialogPopupCR(Character.Ember, Game.TEXT("tip_27_body_1")));
                    }
                    break;

                case TipType.AttributesInfo:
                    {
                        yield return Game.Run(UI.ShowDialogPopupCR(Character.Ember, Game.TEXT("tip_1_body_0")));
                        GotoGearTab();

                        Component pointTarget = InnerScreenInventory.instance.characterStats.HeroStatsButton_TinyButton;
                        yield return Game.Run(UI.guideHand.PointAt(pointTarget, f));
                        yield return Game.StartCR(UI.ShowDialogPopupCR(Character.Ember, Game.TEXT("tip_1_body_1")));
                    }
                    break;

                case TipType.DONT_REUSE_StartAdventure:
                    yield return Game.Run(UI.ShowDialogPopupCR(Character.Ember, Game.TEXT("tip_24_body_0")));

                    Component targetBattleTab = InnerScreenBattle.instance.Adventure_T;
                    yield return Game.Run(UI.guideHand.PointAt(targetBattleTab, f));
                    break;

                // The context must be a PlayerAchievementInst, because the direct cast below
                // throws for any other type. Only its presence is checked, and the hand points at
                // the handbook icon, not at the achievement.
                case TipType.AchievementReady:
                    if (Game.SanityCheck(context != null,"Context should specify the achievement inst to point at"))
                    {
                        PlayerAchievementInst achieveInst = (PlayerAchievementInst)context;
                        if (Game.SanityCheck(achieveInst != null, null))
                        {
                            Transform handbookRect = ScreenGame.instance.HandbookIcon_T;
                            yield return Game.Run(UI.guideHand.PointAt(handbookRect, f));
                        }
                    }
                    break;

                case TipType.GearUpgrading:
                    if (!Game.SanityCheck(context is GearInstance, "Context should specify the gear instance to upgrade"))
                        break;

                    GearInstance gear = context as GearInstance;

                    yield return Game.StartCR(UI.ShowDialogPopupCR(Character.Ember, Game.TEXT("tip_25_body_0")));
                    // GotoGearTab selects Weapons, so the helper below points at a tab only when
                    // the gear belongs to another inventory type.
                    GotoGearTab();

                    InnerScreenInventory.InventoryType type = InnerScreenInventory.GetInventoryTypeForGear(gear);
                    // The helper's enumerator is yielded directly, so the tab pointing and
                    // scrolling finish before the item component is looked up.
                    yield return TipManager.GoToInventoryTabAndItemCR(type, gear, f);

                    // The gear must have a component in the inventory screen, because its upgrade
                    // button is read directly.
                    CmpInventoryItem gearItem = InnerScreenInventory.instance.GetComponentForInventoryItem(gear);
                    yield return Game.StartCR(UI.guideHand.PointAt(gearItem.UpgradeButton_T, gearItem.UpgradeButton_T, f));

                    // Fills the {MAX_UPGRADE} placeholder with the global cap, so a cap of 5 shows
                    // 5 in the text.
                    string maxUpgradeText = Game.TEXT("tip_25_body_1").Replace("{MAX_UPGRADE}", DefManager.GetGlobalGearValues().maxGearUpgradeCount.ToString());
                    yield return Game.StartCR(UI.ShowDialogPopupCR(Character.Ember, maxUpgradeText));
                    break;

                // Same steps as GearUpgrading, minus the dialogs before and after the pointing.
                case TipType.GearUpgradingLight:
                    if (!Game.SanityCheck(context is GearInstance, "Context should specify the gear instance to upgrade"))
                        break;
                    GearInstance gear2 = context as GearInstance;

                    // Just go to the first tab and scroll to it.
                    GotoGearTab();

                    InnerScreenInventory.InventoryType type2 = InnerScreenInventory.GetInventoryTypeForGear(gear2);
                    yield return GoToInventoryTabAndItemCR(type2, gear2, f);

                    CmpInventoryItem component = InnerScreenInventory.instance.GetComponentForInventoryItem(gear2);
                    yield return Game.StartCR(UI.guideHand.PointAt(component.UpgradeButton_T, component.UpgradeButton_T, f));
                    break;

                case TipType.ToolUpgrading:
                    if (!Game.SanityCheck(context is ToolInst, "Context should specify the tool instance to upgrade"))
                        break;
                    ToolInst tool = context as ToolInst;

                    yield return Game.StartCR(UI.ShowDialogPopupCR(Character.Ember, Game.TEXT("tip_26_body_0")));
                    GotoGearTab();

                    // GotoGearTab has just selected Weapons, so here the helper always points at
                    // the Tools tab before scrolling.
                    yield return GoToInventoryTabAndItemCR(InnerScreenInventory.InventoryType.Tools, tool, f);

                    CmpInventoryItem toolItem = InnerScreenInventory.instance.GetComponentForInventoryItem(tool);
                    yield return Game.StartCR(UI.guideHand.PointAt(toolItem.UpgradeButton_T, toolItem.UpgradeButton_T, f));

                    yield return Game.StartCR(UI.ShowDialogPopupCR(Character.Ember, Game.TEXT("tip_26_body_1")));
                    break;

                case TipType.SkillPointsInfo:
                    yield return Game.Run(UI.ShowDialogPopupCR(Character.Ember, Game.TEXT("tip_0_body_0")));
                    GotoPlayerTab();

                    // Check if we need to click on the skills tab
                    InnerScreenPlayer skillScreen = InnerScreenPlayer.instance;
                    // Points at the skills tab only when another player tab is showing.
                    if (skillScreen.currentTab != InnerScreenPlayer.TabType.Skills)
                    {
                        yield return Game.StartCR(UI.guideHand.PointAt(skillScreen.SkillsTab_T, skillScreen.SkillsTab_T, f));
                    }
                    yield return Game.StartCR(UI.ShowDialogPopupCR(Character.Ember, Game.TEXT("tip_0_body_1")));
                    break;

                case TipType.ClassesInfo:
                    if (!Game.SanityCheck(context is CharacterClassInst, "Context should specify the new class instance"))
                        break;
                    CharacterClassInst charClass = context as CharacterClassInst;

                    yield return Game.Run(UI.ShowDialogPopupCR(Character.Ember, Game.TEXT("tip_2_body_0")));
                    GotoPlayerTab();

                    InnerScreenPlayer classTab = InnerScreenPlayer.instance;
                    if (classTab.currentTab != InnerScreenPlayer.TabType.Classes)
                    {
                        // First go to the class tab      
                        yield return Game.StartCR(UI.guideHand.PointAt(classTab.ClassesTab_T, classTab.ClassesTab_T, f));
                    }

                    // Then search for our class instance in the current item set

                    for (int i = 0; i < classTab.cmpInventoryItems.Count; ++i)
                    {
                        CmpInventoryItem item = classTab.cmpInventoryItems[i];
                        // Compares the list item's class def id with the instance's classDefId.
                        // Only the first match is pointed at, and no closing dialog follows.
                        if (item.characterClassDef != null && item.characterClassDef.id == charClass.classDefId)
                        {
                            yield return Game.StartCR(UI.guideHand.PointAt(item.ItemIcon_T, item.Bg_T, f));
                            break;
                        }
                    }
                    break;

                case TipType.FreeChestReady:
                    yield return Game.Run(UI.ShowDialogPopupCR(Character.Ember, Game.TEXT("tip_5_body_0")));

                    Component shopTab = ScreenGame.instance.ShopTab_TinyButton;
                    yield return Game.Run(UI.guideHand.PointAt(shopTab, f));

                    // Scroll to packs
                    InnerScreenShop shop = InnerScreenShop.instance;
                    // The chest list is scrolled into view before the free chest item is looked up
                    // and pointed at.
                    shop.ScrollToChests();

                    // Find the free chest
                    CmpIAPShopItem chest = shop.GetFreeChestItem();

                    if (Game.SanityCheck(chest != null, null) == true)
                    {
                        // A function is passed instead of a fixed point, so the icon's world
                        // center is read when PointAt calls it rather than once here. The backing
                        // button's transform is the second target.
                        yield return Game.Run(UI.guideHand.PointAt(() => (Vector3?)chest.IconBacking_UISprite.worldCenter, chest.BgBacking_TinyButton.transform, f));
                    }
                    break;

                case TipType.GearDetails:
                    if (!Game.SanityCheck(context is GearInstance, "Context should specify the gear instance to point at"))
                        break;

                    GearInstance detailsGear = (GearInstance)context;
                    yield return Game.StartCR(UI.ShowDialogPopupCR(Character.Ember, Game.TEXTNS("tip_3_body", 2)));

                    GotoGearTab();
                    InnerScreenInventory.InventoryType detailsType = InnerScreenInventory.GetInventoryTypeForGear(detailsGear);
                    yield return GoToInventoryTabAndItemCR(detailsType, detailsGear, f);

                    // scroll list so it is visible
                    CmpInventoryItem item2 = InnerScreenInventory.instance.GetComponentForInventoryItem(detailsGear);
                    yield return Game.StartCR(UI.guideHand.PointAt(item2.ItemIcon_T, item2.Bg_T, f));

                    // Waits for the player to open the gear details popup and then close it before
                    // the closing two-part dialog.
                    yield return Game.StartCR(UI.WaitUntilPopupIsActive(UISubType.PopupGearDetails));
                    yield return Game.StartCR(UI.WaitUntilPopupIsClosed(UISubType.PopupGearDetails));

                    yield return Game.StartCR(UI.ShowDialogPopupCR(Character.Ember,
                        new System.String[]
                        {
                            Game.TEXT("tip_3_body_2"),
                            Game.TEXT("tip_3_body_3")
                        }));
                    break;

                default:
                    break;
            }

            // markAsSeen is set once above and stays true. So every run that gets past the gate
            // marks the tip Seen and saves, forced repeats included.
            if (markAsSeen)
            {
                playerTips[(int)tipType] = TipState.Seen;
                Game.SaveLocalDataToDisk();
            }

            // Released last, so IsTipActive stays true for the whole sequence.
            activeTipType = null;
        }

        /// <summary>
        /// Brings an inventory tab and item into view. The hand points at the tab only if another
        /// one is selected, and then the list is centered on the item at once.
        /// </summary>
        private static IEnumerator GoToInventoryTabAndItemCR(InnerScreenInventory.InventoryType tab, IInventoryItem item, GuideHandFlags pointFlags)
        {
            var inventoryScreen = InnerScreenInventory.instance;

            if (inventoryScreen.selectedInventoryType != tab)
            {
                // Need to click the target tab

                Transform pointTarget, passTarget;
                // The screen supplies both the point target and the pass target for the hand.
                inventoryScreen.GetTabToPointTo(tab, out pointTarget, out passTarget);

                yield return Game.StartCR(UI.guideHand.PointAt(pointTarget, passTarget, pointFlags));
            }

            CmpInventoryItem cmp = inventoryScreen.GetComponentForInventoryItem(item);
            // Centering is skipped when the item has no component or its drag scroll view is
            // disabled.
            if (cmp != null && cmp.Bg_UIDragScrollView.enabled)
            {
                inventoryScreen.InventoryScroll_UIScrollView.InstaCenterOn(cmp.CmpInventoryItem_T, 0);
            }
            yield break;
        }

        /// <summary>
        /// Centers the inventory screen and selects Weapons directly, without the guide hand. Later
        /// tab checks in the helper compare against this value.
        /// </summary>
        private static void GotoGearTab()
        {
            ScreenGame.instance.CenterTo(InnerScreenType.InnerScreenInventory);
            InnerScreenInventory.instance.selectedInventoryType = InnerScreenInventory.InventoryType.Weapons;
        }

        private static void GotoPlayerTab()
        {
            ScreenGame.instance.CenterTo(InnerScreenType.InnerScreenPlayer);
        }

        public static void Reset()
        {
            // Clears the lock first, then resets the saved states through SetDefault and writes
            // them to disk.
            activeTipType = null;
            playerTips.SetDefault();
            Game.SaveLocalDataToDisk();
        }

        public static bool IsTipActive()
        {
            return activeTipType != null;
        }

        /// <summary>
        /// True only when the running tip is this type, and false when no tip is running.
        /// </summary>
        public static bool IsTipActive(TipType tip)
        {
            return activeTipType != null && activeTipType == tip;
        }

        /// <summary>
        /// Out-of-range types return false instead of throwing, and any state other than Seen
        /// counts as not seen.
        /// </summary>
        public static bool HasSeenTip(TipType tip)
        {
            bool result = false;
            if (playerTips.IndexInRange((int)tip))
            {
                result = playerTips[(int)tip] == TipState.Seen;
            }
            return result;
        }

        /// <summary>
        /// Out-of-range types fail the sanity check and return null. Within range, Init has filled
        /// every slot.
        /// </summary>
        public static TipDef GetDef(TipType tip)
        {
            TipDef result = null;

            int index = (int)tip;
            if (Game.SanityCheck(tipData.IndexInRange(index), null))
            {
                result = tipData[index];
            }

            return result;
        }
    }
}
