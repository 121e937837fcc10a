/*
 * Displays one inventory item in a pooled slot widget. Spawn resolves the slot's child widgets by
 * name once per instance, and Initialize resets them on every spawn and gives the slot a fresh id
 * from a shared counter. SetContent redraws everything from an item and a character: icon, rarity,
 * new and equipped markers, the gear, chest and ability states, and the count and level text. A
 * null item draws an empty slot. SetSelected toggles the highlight, plays a sound only when a
 * different slot becomes selected and clears an item's new flag, while Tick keeps chest countdowns
 * current and redraws when a chest's state changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace CALNEVEL
{
    public class CmpInventorySlot : BaseSlot
    {
        /// <summary>
        /// This name is used both for the prefab on spawn and for the pool on despawn.
        /// </summary>
        private const string CMP_NAME = "CmpInventorySlot";

        [NonSerialized]
        public bool instafound;
        [NonSerialized]
        public BoxCollider2D CmpInventorySlot_BoxCollider2D;
        [NonSerialized]
        public TinyButton CmpInventorySlot_TinyButton;
        [NonSerialized]
        public TinyLabel Count_LBL_TinyLabel;
        [NonSerialized]
        public TinyLabel Level_LBL_TinyLabel;
        [NonSerialized]
        public TinyLabel Countdown_TinyLabel;
        [NonSerialized]
        public TinyUIAnim NewIcon_TinyUIAnim;
        [NonSerialized]
        public TinyUIAnim OverlayAnim_TinyUIAnim;
        [NonSerialized]
        public Transform CmpInventorySlot_T;
        [NonSerialized]
        public Transform shadow_T;
        [NonSerialized]
        public Transform icon_T;
        [NonSerialized]
        public Transform selectedFrame_T;
        [NonSerialized]
        public Transform Equipped_Sprite_T;
        [NonSerialized]
        public Transform Arrow_Sprite_T;
        [NonSerialized]
        public Transform Count_LBL_T;
        [NonSerialized]
        public Transform Level_LBL_T;
        [NonSerialized]
        public Transform NewIcon_T;
        [NonSerialized]
        public Transform RarityIcon_T;
        [NonSerialized]
        public Transform RarityTab_T;
        [NonSerialized]
        public Transform OverlayAnim_T;
        [NonSerialized]
        public Transform Countdown_T;
        [NonSerialized]
        public Transform CountdownBG_T;
        [NonSerialized]
        public Transform Lock_Icon_T;
        [NonSerialized]
        public Transform TimerBG_T;
        [NonSerialized]
        public Transform TimerFill_T;
        [NonSerialized]
        public TweenAlpha selectedFrame_TweenAlpha;
        [NonSerialized]
        public TweenColor icon_TweenColor;
        [NonSerialized]
        public UIDragScrollView CmpInventorySlot_UIDragScrollView;
        [NonSerialized]
        public UILabel Count_LBL_UILabel;
        [NonSerialized]
        public UILabel Level_LBL_UILabel;
        [NonSerialized]
        public UILabel Countdown_UILabel;
        [NonSerialized]
        public UISprite CmpInventorySlot_UISprite;
        [NonSerialized]
        public UISprite shadow_UISprite;
        [NonSerialized]
        public UISprite icon_UISprite;
        [NonSerialized]
        public UISprite selectedFrame_UISprite;
        [NonSerialized]
        public UISprite Equipped_Sprite_UISprite;
        [NonSerialized]
        public UISprite Arrow_Sprite_UISprite;
        [NonSerialized]
        public UISprite NewIcon_UISprite;
        [NonSerialized]
        public UISprite RarityIcon_UISprite;
        [NonSerialized]
        public UISprite RarityTab_UISprite;
        [NonSerialized]
        public UISprite OverlayAnim_UISprite;
        [NonSerialized]
        public UISprite CountdownBG_UISprite;
        [NonSerialized]
        public UISprite Lock_Icon_UISprite;
        [NonSerialized]
        public UISprite TimerBG_UISprite;
        [NonSerialized]
        public UISprite TimerFill_UISprite;

        /// <summary>
        /// Counter shared by all slots: each Initialize takes its current value and increments it,
        /// so ids run 0, 1, 2 in spawn order, reused instances included.
        /// </summary>
        private static int _globalInventoryId;
        /// <summary>
        /// Id of the slot most recently selected with active true; it is used to skip the sound
        /// when that same slot is selected again.
        /// </summary>
        private static int _lastSelected;

        /// <summary>
        /// Holds -1 until Initialize assigns an id from the shared counter.
        /// </summary>
        private int _inventoryId = -1;
        public int index;

        /// <summary>
        /// Chest state recorded by SetContent's chest branch; Tick compares against it to detect
        /// transitions.
        /// </summary>
        private ChestState _previousChestState;

        private void Instafind()
        {
            Dictionary<string, Component> dic;
            InstaFinderUtils.DicAll(gameObject, out dic);

            instafound = true;
            // Each widget is fetched by name and type from the map collected above, with CMP_NAME
            // passed alongside the name.
            CmpInventorySlot_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(CMP_NAME, "CmpInventorySlot_BoxCollider2D", dic);
            CmpInventorySlot_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "CmpInventorySlot_TinyButton", dic);
            Count_LBL_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "Count_LBL_TinyLabel", dic);
            Level_LBL_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "Level_LBL_TinyLabel", dic);
            Countdown_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "Countdown_TinyLabel", dic);
            NewIcon_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>(CMP_NAME, "NewIcon_TinyUIAnim", dic);
            OverlayAnim_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>(CMP_NAME, "OverlayAnim_TinyUIAnim", dic);
            CmpInventorySlot_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CmpInventorySlot_T", dic);
            shadow_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "shadow_T", dic);
            icon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "icon_T", dic);
            selectedFrame_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "selectedFrame_T", dic);
            Equipped_Sprite_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Equipped_Sprite_T", dic);
            Arrow_Sprite_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Arrow_Sprite_T", dic);
            Count_LBL_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Count_LBL_T", dic);
            Level_LBL_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Level_LBL_T", dic);
            NewIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "NewIcon_T", dic);
            RarityIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "RarityIcon_T", dic);
            RarityTab_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "RarityTab_T", dic);
            OverlayAnim_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "OverlayAnim_T", dic);
            Countdown_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Countdown_T", dic);
            CountdownBG_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CountdownBG_T", dic);
            Lock_Icon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Lock_Icon_T", dic);
            TimerBG_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "TimerBG_T", dic);
            TimerFill_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "TimerFill_T", dic);
            selectedFrame_TweenAlpha = InstaFinderUtils.SetField<TweenAlpha>(CMP_NAME, "selectedFrame_TweenAlpha", dic);
            icon_TweenColor = InstaFinderUtils.SetField<TweenColor>(CMP_NAME, "icon_TweenColor", dic);
            CmpInventorySlot_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>(CMP_NAME, "CmpInventorySlot_UIDragScrollView", dic);
            Count_LBL_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Count_LBL_UILabel", dic);
            Level_LBL_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Level_LBL_UILabel", dic);
            Countdown_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Countdown_UILabel", dic);
            CmpInventorySlot_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "CmpInventorySlot_UISprite", dic);
            shadow_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "shadow_UISprite", dic);
            icon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "icon_UISprite", dic);
            selectedFrame_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "selectedFrame_UISprite", dic);
            Equipped_Sprite_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Equipped_Sprite_UISprite", dic);
            Arrow_Sprite_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Arrow_Sprite_UISprite", dic);
            NewIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "NewIcon_UISprite", dic);
            RarityIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "RarityIcon_UISprite", dic);
            RarityTab_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "RarityTab_UISprite", dic);
            OverlayAnim_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "OverlayAnim_UISprite", dic);
            CountdownBG_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "CountdownBG_UISprite", dic);
            Lock_Icon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Lock_Icon_UISprite", dic);
            TimerBG_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "TimerBG_UISprite", dic);
            TimerFill_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "TimerFill_UISprite", dic);
        }


        private static GameObject prefab = null;
        /// <summary>
        /// Resolution runs only while instafound is false, but Initialize runs on every spawn, so a
        /// reused slot is cleared and gets a new id.
        /// </summary>
        public static CmpInventorySlot Spawn(Transform parent)
        {
            var cc = UIComponents.ObjFromPrefab<CmpInventorySlot>(ref prefab, CMP_NAME, parent) as CmpInventorySlot;
            if (!cc.instafound)
            {
                cc.Instafind();
            }
            cc.Initialize();

            return cc;
        }

        private void Initialize()
        {
            lastClick = 0f; // Allow instant click again

            // Reactivates the object if it was left inactive, so the reset below applies to a
            // visible slot.
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }

            SetButtonReference(CmpInventorySlot_TinyButton);
            // Clears the icon and both texts so a reused slot shows no item until SetContent runs.
            icon_UISprite.spriteName = string.Empty;

            Count_LBL_UILabel.text = string.Empty;
            Level_LBL_UILabel.text = string.Empty;

            Countdown_T.SetActive(false);
            icon_TweenColor.enabled = false;
            TimerBG_T.SetActive(false);

            NewIcon_T.gameObject.SetActive(false);
            RarityIcon_T.gameObject.SetActive(false);
            Equipped_Sprite_T.gameObject.SetActive(false);
            Arrow_Sprite_T.gameObject.SetActive(false);
            OverlayAnim_T.gameObject.SetActive(false);

            // Runs before the new id is taken; with false it neither plays a sound nor changes
            // _lastSelected.
            SetSelected(false);

            // Post-increment: e.g. a counter of 7 gives this slot id 7 and leaves the counter at
            // 8.
            _inventoryId = _globalInventoryId++;
        } //end Initialize

        public override void Destroy()
        {
            base.Destroy();
            ObjectPooling.Despawn(this, CMP_NAME);
        }

        /// <summary>
        /// This sets item to hilight visually.
        /// </summary>
        public void SetSelected(bool active, bool surpressSound=false, CharacterClassInst classInst = null)
        {
            // Without a selection frame the whole method does nothing, including the sound and the
            // new-flag handling.
            if (selectedFrame_T != null)
            {
                // Play Sound
                if (active && !surpressSound && _lastSelected != _inventoryId)
                {
                    // Example: selecting slot 4 after slot 2 plays the sound and records 4, but
                    // selecting slot 4 again is silent unless another slot was selected in
                    // between.
                    Audio.PlaySound(SoundFXType.UiSelectItem);
                }

                selectedFrame_T.gameObject.SetActive(active);

                if (active)
                {
                    // The new flag is handled only when both a character and an item are present.
                    // The disk save happens only when the flag was actually set, so selecting an
                    // already seen item writes nothing.
                    if (classInst != null && data != null)
                    {
                        // Only try to clear the NEW flag if set
                        if (data.IsNew(classInst))
                        {
                            data.ClearNewFlag(classInst);
                            NewIcon_TinyUIAnim.gameObject.SetActive(false);
                            Game.SaveLocalDataToDisk();
                        }

                        if (data is GearInstance)
                        {
                            GearInstance gear = data as GearInstance;
                            bool highEnoughLevel = classInst.level >= gear.level;
                            bool canEquip = classInst.CanEquipGearSubtype(gear.GearDef.subtype);
                            string equipText = string.Empty;
                            if (canEquip && !highEnoughLevel)
                            {
                                equipText = Game.TEXT("ui_gear_nothighenoughlevel");
                            }
                            else if (!canEquip)
                            {
                                equipText = Game.TEXT("ui_gear_cantuse");
                            }
                        }
                    }

                    // Recorded even when the sound was suppressed, so a later unsuppressed
                    // selection of the same slot is also silent.
                    _lastSelected = _inventoryId;
                }
            }
        } //end SetSelected

        public static void Populate(List<CmpInventorySlot> totalList, List<CmpInventorySlot> rowList, Transform parent, int count)
        {
            // Spawns count slots, placing slot i at sibling index i under parent and adding it to
            // both the overall list and the row's list; a count of 0 or less adds nothing.
            for (int i = 0; i < count; i++)
            {
                CmpInventorySlot newSlot = Spawn(parent);
                newSlot.transform.SetSiblingIndex(i);

                totalList.Add(newSlot);
                rowList.Add(newSlot);
            }
        } //end Populate

        /// <summary>
        /// For ticking the chests countdown label
        /// </summary>
        public void Tick(float dt)
        {
            // Only chest items that report a UI tick are handled; any other item, or an empty
            // slot, is ignored.
            if (data != null && data.HasUITick() && data is ChestInst)
            {
                ChestInst chest = data as ChestInst;
                ChestState state = chest.CurrentState;

                // Update Countdown
                if (state == ChestState.Unlocking)
                {
                    // The countdown text and timer fill refresh on every tick, but only while the
                    // chest is unlocking.
                    UpdateCountdownLabel();
                }

                // Handles State Change
                if (state != _previousChestState)
                {
                    // SetContent records the new state in _previousChestState, so the full redraw
                    // runs once per change rather than on every tick.
                    SetContent(data, classInst);
                }
            }
        }

        private void UpdateCountdownLabel()
        {
            if (data != null)
            {
                // Clears the level text. SetContent calls this before it writes the level text, so
                // for items the level written afterwards is what shows.
                Level_LBL_UILabel.text = string.Empty;
                Countdown_UILabel.text = data.GetCountdownTimeLeft();
                // The fill is the elapsed share: e.g. 0.25 of the time left gives a fill of 0.75.
                TimerFill_UISprite.fillAmount = 1 - data.GetCountdownPercentLeft();
            }
        }
        public override void SetContent(IInventoryItem data, CharacterClassInst character)
        {
            // A null data draws an empty slot, because each branch below checks hasData or uses an
            // is test, which is false for null.
            base.SetContent(data, character);
            CountdownBG_T.SetActive(false);

            bool hasData = data != null;

            // Icons
            icon_UISprite.atlas = hasData && data is KeyItemInst ? Game.Def.miscAtlas : Game.Def.uiAtlas;
            // Key items draw from the misc atlas, and everything else, including an empty slot,
            // draws from the ui atlas; an empty slot gets an empty sprite name.
            icon_UISprite.spriteName = hasData ? data.GetIconSpriteName() : string.Empty;
            // Only an unlocked chest icon is set to depth 55; every other icon uses 23.
            icon_UISprite.depth = hasData && data is ChestInst && (data as ChestInst).CurrentState == ChestState.Unlocked ? 55 : 23;
            if (hasData)
            {
                // Resizes the sprite to its source size only when there is an icon to size.
                icon_UISprite.MakePixelPerfect();
            }

            // Rarity
            Rarity rarity = hasData ? data.GetRarity() : Rarity.None;
            // Rarity None, which an empty slot also gets, hides the rarity icon.
            RarityIcon_UISprite.spriteName = RarityExtensions.GetRarityIcon(rarity);
            RarityIcon_T.gameObject.SetActive(rarity != Rarity.None);

            // Lock Icon
            Lock_Icon_T.SetActive(false);

            // Color
            icon_UISprite.color = Color.white;

            // Level
            Level_LBL_T.SetActive(true);

            // New
            if (hasData && !data.InMerchantShop() && data.IsNew(character))
            {
                // The new marker plays only for an item outside a merchant shop that is new for
                // this character; otherwise its object is hidden.
                NewIcon_TinyUIAnim.PlayAnimation(UIAnimationType.NewNotification);
            }
            else
            {
                NewIcon_TinyUIAnim.gameObject.SetActive(false);
            }

            // Called for every item, not just chests, so the countdown text and timer fill always
            // follow the current data.
            UpdateCountdownLabel();

            // Corner Animation
            UIAnimationType overlayAnim = hasData ? data.GetOverlayAnimation() : UIAnimationType.NONE;
            // An empty slot gets NONE and so hides the overlay.
            if (overlayAnim != UIAnimationType.NONE)
            {
                OverlayAnim_TinyUIAnim.PlayAnimation(overlayAnim);
            }
            else
            {
                OverlayAnim_T.gameObject.SetActive(false);
            }

            // The shadow appears only behind an actual item.
            shadow_T.gameObject.SetActive(hasData);

            // Equipped Icon
            if (hasData && !data.InMerchantShop() && data.IsEquipped(character))
            {
                // Being equipped by this character takes precedence over being equipped elsewhere,
                // which shows the other marker; merchant-shop items show neither.
                Equipped_Sprite_UISprite.spriteName = "icon_equipped";
                Equipped_Sprite_UISprite.gameObject.SetActive(true);
            }
            else if (hasData && !data.InMerchantShop() && PlayerManager.IsInventoryItemCurrentlyEquipped(data))
            {
                Equipped_Sprite_UISprite.spriteName = "icon_equipped_other";
                Equipped_Sprite_UISprite.gameObject.SetActive(true);
            }
            else
            {
                Equipped_Sprite_UISprite.gameObject.SetActive(false);
            }

            // Better Equippable Gear Icon
            Arrow_Sprite_T.gameObject.SetActive(false);

            // IS EQUIPPABLE GEAR
            if (hasData && data is GearInstance)
            {
                // Gear needs a non-null character here, since the subtype check is called on it.
                // The arrow shows when PlayerManager reports this gear as better than what is
                // equipped, and gear the character cannot use is drawn in the disabled color.
                GearInstance gearData = data as GearInstance;

                // -Calculate if this gear is better then the current equipped gear
                Arrow_Sprite_T.gameObject.SetActive(PlayerManager.EquippableGearBetterThanEquipped(gearData, character));

                // -If not equippable by curren class, make icon dark
                bool canUseGear = character.CanEquipGearSubtype(gearData.GearDef.subtype);
                icon_UISprite.color = canUseGear ? Color.white : Colors.BIGTIME_DISABLED_COLOR;
            }

            // IS CHEST
            else if (data is ChestInst)
            {
                // No hasData check is needed because is gives false for null. The recorded state
                // lets Tick detect changes, the color tween and countdown run only while
                // unlocking, and the level label is hidden for any chest.
                ChestInst chest = data as ChestInst;
                _previousChestState = chest.CurrentState;

                icon_TweenColor.enabled = chest.CurrentState == ChestState.Unlocking;
                Countdown_T.SetActive(chest.CurrentState == ChestState.Unlocking);
                Level_LBL_T.SetActive(false);
            }

            // IS ABILITY
            else if (hasData && data is AbilityInventoryItem)
            {
                // When classInst has no instance for this ability's id, the slot shows the lock
                // icon and the disabled color.
                AbilityInventoryItem ability = data as AbilityInventoryItem;
                AbilityInst abilityRuleInstance = classInst.GetAbilityInstance(ability.def.id);

                // Add Lock Icon If Needed
                if (abilityRuleInstance == null)
                {
                    Lock_Icon_T.SetActive(true);
                    icon_UISprite.color = Colors.BIGTIME_DISABLED_COLOR;
                }
            }

            // Item Count
            Count_LBL_UILabel.text = hasData && data.GetOwnedCount() > 1 ? "x" + data.GetOwnedCount() : string.Empty;

            // The count text above shows x3 for a count of 3 and nothing for 1 or less. Both
            // levels are 0 for an empty slot. When base and modified levels differ, e.g. base 5
            // and modified 7, the label reads level 7 in light blue; when they match it stays
            // white. The stroke is black in both cases.
            int m_baseLevel = hasData ? data.GetBaseLevel(character) : 0;
            int m_modifiedLevel = hasData ? data.GetModifiedLevel(character) : 0;
            bool m_applyBorderColorLevel = !(m_baseLevel == m_modifiedLevel);

            // Item Level Text
            Level_LBL_UILabel.text = hasData && m_modifiedLevel > 0
                ? LocalizationManager.GetText("ui_common_level").Replace("{LEVEL}", m_modifiedLevel.ToString())
                : string.Empty;

            // These are the defaults for an unchanged level or an empty slot; the level text
            // itself is empty whenever the modified level is 0 or less.
            UILabelColorType textColor = UILabelColorType.White;
            UILabelStrokeType textBorderColor = UILabelStrokeType.Black;

            if (hasData && m_applyBorderColorLevel)
            {
                textColor = UILabelColorType.LightBlue;
                textBorderColor = UILabelStrokeType.Black;
            }

            Level_LBL_TinyLabel.Color = textColor;
            Level_LBL_TinyLabel.Stroke = textBorderColor;
        } //end SetContent

        //Sell Icon
        public void ShowTrashPoof(Transform parent)
        {
            // The slot blanks itself 0.2 seconds later through ShowUIOverlayAnim.
            ShowUIOverlayAnim(parent, UIAnimationType.TrashPoof);
        }

        public void ShowSellPoof(Transform parent)
        {
            // Both poofs play at the same spot, the sell poof at depth 101, one above the trash
            // poof's default 100; each call schedules its own delayed clear.
            ShowUIOverlayAnim(parent, UIAnimationType.TrashPoof);
            ShowUIOverlayAnim(parent, UIAnimationType.SellPoof, 101);
        }

        //Helper function to disable item just before return to prevent rest bug when removing item that is the second to last
        private void ShowUIOverlayAnim(Transform parent, UIAnimationType animType, int depth = 100)
        {
            // After 0.2 seconds the slot is redrawn with no item and no character, which the null
            // handling in SetContent's shown branches allows. The animation meanwhile starts at
            // once at this slot's world position under parent.
            Game.DelayedFunction(() =>
            {
                SetContent(null, null);
            }, 0.2f);

            UI.ShowAnimationAt(parent, transform.position, animType, depth);
        }

    } //end CmpInventorySlot
} //end namespace CALNEVEL
