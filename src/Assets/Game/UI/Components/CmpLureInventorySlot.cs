/*
 * One slot in the lure inventory grid, showing a lure's icon, count, rarity and new or equipped
 * markers, or an empty cell. Each slot receives a unique id the first time it is filled. Tapping
 * it calls Selected, which reports that id and the lure to PopupLureInventory. SetSelected and
 * RefreshEquipped take a selected slot id or an equipped def id and update this slot's frame,
 * sound and equipped marker. Selecting an already selected, unequipped slot a second time asks the
 * popup to equip it. DesignateDisplay turns a slot into a display-only cell that ignores taps.
 */
using System.Collections.Generic;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL
{
	public class CmpLureInventorySlot : TinyCmp
	{
		LureDef _def;
		LureInstance _inst;
		bool _equipped;
		bool _unselectable;
		/// <summary>
		/// Records whether the last SetSelected call picked this slot, so a repeated selection can
		/// be told apart from a first one.
		/// </summary>
		bool _selected = false;
		/// <summary>
		/// The counter is shared by every slot instance. The first three slots ever filled get ids
		/// 0, 1 and 2. A reused slot keeps its id because _lureSlotId is never reset.
		/// </summary>
		static int _globalLureSlotId = 0;
		int _lureSlotId = -1;

		const string CMP_NAME = "CmpLureInventorySlot";
		static GameObject prefab;

		[System.NonSerialized] public bool instafound;
		[System.NonSerialized] public BoxCollider2D CmpLureInventorySlot_BoxCollider2D;
		[System.NonSerialized] public TinyButton CmpLureInventorySlot_TinyButton;
		[System.NonSerialized] public TinyLabel Count_LBL_TinyLabel;
		[System.NonSerialized] public TinyUIAnim NewIcon_TinyUIAnim;
		[System.NonSerialized] public TinyUIAnim EquipEffect_TinyUIAnim;
		[System.NonSerialized] public Transform CmpLureInventorySlot_T;
		[System.NonSerialized] public Transform shadow_T;
		[System.NonSerialized] public Transform icon_T;
		[System.NonSerialized] public Transform selectedFrame_T;
		[System.NonSerialized] public Transform Equipped_Sprite_T;
		[System.NonSerialized] public Transform Count_LBL_T;
		[System.NonSerialized] public Transform NewIcon_T;
		[System.NonSerialized] public Transform RarityIcon_T;
		[System.NonSerialized] public Transform RarityTab_T;
		[System.NonSerialized] public Transform EquipEffect_T;
		[System.NonSerialized] public TweenAlpha selectedFrame_TweenAlpha;
		[System.NonSerialized] public UIDragScrollView CmpLureInventorySlot_UIDragScrollView;
		[System.NonSerialized] public UILabel Count_LBL_UILabel;
		[System.NonSerialized] public UISprite CmpLureInventorySlot_UISprite;
		[System.NonSerialized] public UISprite shadow_UISprite;
		[System.NonSerialized] public UISprite icon_UISprite;
		[System.NonSerialized] public UISprite selectedFrame_UISprite;
		[System.NonSerialized] public UISprite Equipped_Sprite_UISprite;
		[System.NonSerialized] public UISprite NewIcon_UISprite;
		[System.NonSerialized] public UISprite RarityIcon_UISprite;
		[System.NonSerialized] public UISprite RarityTab_UISprite;
		[System.NonSerialized] public UISprite EquipEffect_UISprite;

		void Instafind()
		{
			var components = new Dictionary<string, Component>();
			InstaFinderUtils.DicAll(gameObject, out components);
			instafound = true;
			CmpLureInventorySlot_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(CMP_NAME, "CmpLureInventorySlot_BoxCollider2D", components);
			CmpLureInventorySlot_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "CmpLureInventorySlot_TinyButton", components);
			Count_LBL_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "Count_LBL_TinyLabel", components);
			NewIcon_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>(CMP_NAME, "NewIcon_TinyUIAnim", components);
			EquipEffect_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>(CMP_NAME, "EquipEffect_TinyUIAnim", components);
			CmpLureInventorySlot_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CmpLureInventorySlot_T", components);
			shadow_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "shadow_T", components);
			icon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "icon_T", components);
			selectedFrame_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "selectedFrame_T", components);
			Equipped_Sprite_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Equipped_Sprite_T", components);
			Count_LBL_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Count_LBL_T", components);
			NewIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "NewIcon_T", components);
			RarityIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "RarityIcon_T", components);
			RarityTab_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "RarityTab_T", components);
			EquipEffect_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "EquipEffect_T", components);
			selectedFrame_TweenAlpha = InstaFinderUtils.SetField<TweenAlpha>(CMP_NAME, "selectedFrame_TweenAlpha", components);
			CmpLureInventorySlot_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>(CMP_NAME, "CmpLureInventorySlot_UIDragScrollView", components);
			Count_LBL_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Count_LBL_UILabel", components);
			CmpLureInventorySlot_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "CmpLureInventorySlot_UISprite", components);
			shadow_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "shadow_UISprite", components);
			icon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "icon_UISprite", components);
			selectedFrame_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "selectedFrame_UISprite", components);
			Equipped_Sprite_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Equipped_Sprite_UISprite", components);
			NewIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "NewIcon_UISprite", components);
			RarityIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "RarityIcon_UISprite", components);
			RarityTab_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "RarityTab_UISprite", components);
			EquipEffect_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "EquipEffect_UISprite", components);

			CmpLureInventorySlot_TinyButton.clickCallback = Selected;
		}

		public static CmpLureInventorySlot Spawn(Transform parent)
		{
			var cmp = UIComponents.ObjFromPrefab<CmpLureInventorySlot>(ref prefab, CMP_NAME, parent) as CmpLureInventorySlot;
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}
			// Undoes any earlier DesignateDisplay on a reused instance by clearing the flag and
			// restoring the click callback that DesignateDisplay removed.
			cmp._unselectable = false;
			cmp.CmpLureInventorySlot_TinyButton.clickCallback = cmp.Selected;
			return cmp;
		}

		// Displays the lure in the passed in state, but doesn't actually equip it/ enable selection of it
		public void DesignateDisplay()
		{
			// If this is called before SetContent, the new and equipped markers are also hidden,
			// because SetContent checks _unselectable for those. If it is called afterwards, those
			// markers are left as they are.
			_unselectable = true;
			CmpLureInventorySlot_TinyButton.clickCallback = null;
			selectedFrame_T.SetActive(false);
			CmpLureInventorySlot_UISprite.spriteName = "slot_battle";
			RarityIcon_T.SetActive(false);
		}
		
		public void SetContent(LureInstance lure)
		{
			// Only set once in the lifetime of this component. This is a unique identifier.
			if(_lureSlotId < 0)
			{
				_lureSlotId = _globalLureSlotId++;
			}
			_inst = lure;
			if (_inst == null)
			{
				// An empty slot has no def, so SetSelected never marks it and RefreshEquipped
				// keeps it unequipped.
				_equipped = false;
				NewIcon_T.SetActive(false);
				Equipped_Sprite_T.SetActive(false);
				shadow_T.SetActive(false);
				RarityIcon_T.SetActive(false);
				icon_UISprite.spriteName = string.Empty;
				Count_LBL_UILabel.text = string.Empty;
				_def = null;
			}
			else
			{
				_def = DefManager.fishingDefFile.GetLureDefById(_inst.defId);
				_equipped = lure.IsEquipped;
				NewIcon_T.SetActive(_inst.isNew && !_unselectable);
				Equipped_Sprite_T.SetActive(_equipped && !_unselectable);
				shadow_T.SetActive(true);
				RarityIcon_T.SetActive(true);
				RarityIcon_UISprite.spriteName = _def.ItemDef.rarity.GetRarityIcon();
				icon_UISprite.spriteName = _def.IconName();
				// A def id of 0 shows no count.
				Count_LBL_UILabel.text = _def.id != 0 ? _inst.CountString() : string.Empty;
			}

			// The content branch above may have re-enabled RarityIcon_T, so the display-only look
			// is reapplied last.
			if(_unselectable)
			{
				DesignateDisplay();
			}
		}

		public void PlayEquipEffect()
		{
			EquipEffect_T.SetActive(true);
			// The effect object hides itself once the animation finishes. The sound depends on
			// _def, so this needs a filled slot.
			EquipEffect_TinyUIAnim.onAnimationFinished = () => { EquipEffect_T.SetActive(false); };
			EquipEffect_TinyUIAnim.PlayAnimation(UIAnimationType.EquipEffect);

			Audio.PlaySound(_def.ItemDef.rarity.GetRarityEquipSound());
		}

		/// <summary>
		/// Static, so it mutes the select sound for every slot at once.
		/// </summary>
		public static bool silent = false;
		public void Selected()
		{
			if (_inst != null)
			{
				// Viewing a lure clears its new flag. SetContent shows the marker from this flag,
				// so the marker is gone on the next refill.
				_inst.isNew = false;
				PopupLureInventory.instance.SetLureSelection(_lureSlotId);
				PopupLureInventory.instance.SetSelectedLureInfo(_lureSlotId, _inst, _def);
			}
		}

		public void SetSelected(int selectedSlot)
		{
			// Example for slot id 7 holding an unequipped lure. The first SetSelected(7) shows the
			// frame, plays the sound and sets _selected. A second SetSelected(7) finds _selected
			// already true and calls EquipSelected. A later SetSelected(4) hides the frame and
			// clears _selected.
			var isSelected = selectedSlot == _lureSlotId && _def != null;
			selectedFrame_T.SetActive(isSelected && !_unselectable);

			if (isSelected && !silent && !_unselectable)
			{
				Audio.PlaySound(SoundFXType.UiSelectItem);		
			}

			if(isSelected && _selected && !_equipped)
			{				
				PopupLureInventory.instance.EquipSelected();
			}

			_selected = isSelected;
		}

		public void RefreshEquipped(int equippedLureDefId)
		{
			// Equipped status is compared by def id, so every slot holding the same lure def shows
			// the marker.
			_equipped = _def != null ? equippedLureDefId == _def.id : false;
			Equipped_Sprite_T.SetActive(_equipped);
		}

		public bool SetSelectedIfDef(int defId)
		{
			// Returns true only when this slot holds defId and is selectable, after running
			// Selected just as a tap would.
			if(_def != null && _def.id == defId && !_unselectable)
			{
				Selected();
				return true;
			}

			return false;
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
