using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The lures of the angler in rows of slots: a tap selects a lure and shows its name, a second tap or Equip
	/// equips it. pickingLure is set while the popup is up. Children: "Page" (where the CmpLureInventoryPage goes),
	/// "SelectedName" (UILabel), "EquipButton" and "CloseButton" (TinyButton).
	/// </summary>
	public class PopupLureInventory : UIBase
	{
		public const int SLOTS_PER_ROW = 4;

		public static PopupLureInventory instance;
		public static bool pickingLure;

		[NonSerialized] public Transform Page_T;
		[NonSerialized] public UILabel SelectedName_UILabel;
		[NonSerialized] public TinyButton EquipButton_TinyButton;
		[NonSerialized] public TinyButton CloseButton_TinyButton;

		CmpLureInventoryPage _page;
		List<CmpLureInventorySlot> _slots = new List<CmpLureInventorySlot>();
		LureDef _selectedDef;

		void Awake()
		{
			instance = this;
			InstaFindFields();
			EquipButton_TinyButton.clickCallback = EquipSelected;
			CloseButton_TinyButton.clickCallback = Close;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			pickingLure = true;
			_selectedDef = null;
			SelectedName_UILabel.text = string.Empty;
			EquipButton_TinyButton.EnableButton(false);
			List<List<LureInstance>> rows = new List<List<LureInstance>>();
			// the lures held (a used-up one stays in lureInstances until the nook's update is sent)
			int defaultId = DefManager.fishingDefFile.defaultLureDefId;
			List<LureInstance> lures = FishingManager.anglerData.lureInstances.FindAll(x => x.lureCount > 0 || x.defId == defaultId);
			for (int i = 0; i < lures.Count; i += SLOTS_PER_ROW)
			{
				rows.Add(lures.GetRange(i, Mathf.Min(SLOTS_PER_ROW, lures.Count - i)));
			}
			if (_page == null)
			{
				_page = CmpLureInventoryPage.Spawn(Page_T);
			}
			_slots = _page.SetContent(rows);
		}

		public void SetLureSelection(int lureSlotId)
		{
			for (int i = 0; i < _slots.Count; i++)
			{
				_slots[i].SetSelected(lureSlotId);
			}
		}

		public void SetSelectedLureInfo(int lureSlotId, LureInstance lure, LureDef def)
		{
			_selectedDef = def;
			SelectedName_UILabel.text = def.ItemDef.LocalizedName;
			EquipButton_TinyButton.EnableButton(!lure.IsEquipped);
		}

		public void EquipSelected()
		{
			if (_selectedDef == null)
			{
				return;
			}
			FishingManager.anglerData.EquipLure(_selectedDef.id);
			FishingManager.CheckLures();
			Close();
		}

		public override void Cleanup()
		{
			base.Cleanup();
			pickingLure = false;
			if (_page != null)
			{
				_page.Destroy();
				_page = null;
			}
			_slots.Clear();
		}
	}
}
