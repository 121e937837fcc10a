using System;
using System.Collections;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// Picks the slot an item, ability or accessory goes in: one button per equip slot of the type, showing what is in
	/// it now (locked slots greyed). A tap equips the item there, then onEquip runs.
	/// Children: "Slots" holds a button per slot, each with a "SlotIcon" child (UISprite) first.
	/// </summary>
	public class PopupEquipSlots : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public UILabel Name_UILabel;
		[NonSerialized] public UISprite ItemIcon_UISprite;
		[NonSerialized] public Transform Slots_T;
		[NonSerialized] public TinyButton CloseButton_TinyButton;

		UIShowEquipSlotPopup _request;

		void Awake()
		{
			InstaFindFields();
			CloseButton_TinyButton.clickCallback = Close;
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			_request = request as UIShowEquipSlotPopup;
			CharacterClassInst classInst = PlayerManager.CurrentClassInst;
			EquipSlotType type = _request.equipSlotType;
			Name_UILabel.text = _request.itemToEquip.GetItemName();
			ItemIcon_UISprite.spriteName = _request.itemToEquip.GetIconSpriteName();
			int open = classInst.GetNumberOfEquipSlots(type);
			int shown = open + classInst.GetNumberOfLockedSlots(type);
			for (int i = 0; i < Slots_T.childCount; i++)
			{
				Transform slot = Slots_T.GetChild(i);
				slot.gameObject.SetActive(i < shown);
				IInventoryItem equipped = i < open ? classInst.GetInventoryItemForEquipSlot(type, i) : null;
				slot.GetChild(0).GetComponent<UISprite>().spriteName = equipped != null ? equipped.GetIconSpriteName() : string.Empty;
				TinyButton button = slot.GetComponent<TinyButton>();
				button.EnableButton(i < open);
				int slotIndex = i;
				button.clickCallback = i < open ? () => EquipIn(slotIndex) : (Action)null;
			}
		}

		void EquipIn(int slotIndex)
		{
			if (state == State.TransOut)
			{
				return;
			}
			_request.itemToEquip.Equip(PlayerManager.CurrentClassInst, _request.equipSlotType, slotIndex);
			CmpInventoryItem.PlayEquipSound(_request.itemToEquip);
			Close();
			_request.onEquip.SafeInvoke();
		}

		public override IEnumerator TransInCR()
		{
			StartCoroutine(FadeInDimCR(BGDim_UISprite));
			Window_T.Pop(0.15f, 0.15f);
			yield return new WaitForSeconds(windowTransSpeed);
		}

		public override IEnumerator TransOutCR()
		{
			yield return FadeOutDimCR(BGDim_UISprite);
		}
	}
}
