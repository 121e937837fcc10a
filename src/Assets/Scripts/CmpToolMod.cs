/*
 * Shows one mod option for a tool as an icon tile. While locked, the tile is greyed out and shows
 * its unlock level. It is framed in blue when it is the selected mod on a tool that the current
 * class has equipped. SetContent stores the tool and mod, orders the tile among its siblings by
 * index, binds the tap and calls Refresh to draw it. A tap selects the mod on the tool locally,
 * reports the change to the server and refreshes the inventory screen.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace CALNEVEL
{
	public class CmpToolMod : TinyCmp
	{
		const string CMP_NAME = "CmpToolMod";
		static GameObject prefab;
		#region INSTAFIND
		[NonSerialized] public bool instafound;
		[NonSerialized] public BoxCollider2D Bg_BoxCollider2D;
		[NonSerialized] public TinyButton Bg_TinyButton;
		[NonSerialized] public TinyLabel UnlockLevel_TinyLabel;
		[NonSerialized] public Transform CmpToolMod_T;
		[NonSerialized] public Transform Bg_T;
		[NonSerialized] public Transform Icon_T;
		[NonSerialized] public Transform UnlockLevel_T;
		[NonSerialized] public UIDragScrollView Bg_UIDragScrollView;
		[NonSerialized] public UILabel UnlockLevel_UILabel;
		[NonSerialized] public UISprite Bg_UISprite;
		[NonSerialized] public UISprite Icon_UISprite;
		private void Instafind()
		{
			Dictionary<string, Component> foundComponents;
			InstaFinderUtils.DicAll(gameObject, out foundComponents);
			instafound = true;
			Bg_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(CMP_NAME, "Bg_BoxCollider2D", foundComponents);
			Bg_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "Bg_TinyButton", foundComponents);
			UnlockLevel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "UnlockLevel_TinyLabel", foundComponents);
			CmpToolMod_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CmpToolMod_T", foundComponents);
			Bg_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Bg_T", foundComponents);
			Icon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Icon_T", foundComponents);
			UnlockLevel_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "UnlockLevel_T", foundComponents);
			Bg_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>(CMP_NAME, "Bg_UIDragScrollView", foundComponents);
			UnlockLevel_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "UnlockLevel_UILabel", foundComponents);
			Bg_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Bg_UISprite", foundComponents);
			Icon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Icon_UISprite", foundComponents);
		}
		#endregion INSTAFIND

		public static CmpToolMod Spawn(Transform parent)
		{
			var cmp = UIComponents.ObjFromPrefab<CmpToolMod>(ref prefab,CMP_NAME, parent) as CmpToolMod;
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}
			return cmp;
		}
		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}

		public ToolInst tool;
		public ToolModDef toolModDef;

		/// <summary>
		/// Turns on or off whether dragging the background scrolls the surrounding view.
		/// </summary>
		public void EnableScrolling(bool enableScrolling)
		{
			Bg_UIDragScrollView.enabled = enableScrolling;
		}

		public void SetContent(ToolInst tool, ToolModDef toolModDef, int index)
		{
			this.tool = tool;
			this.toolModDef = toolModDef;
			// Places the tile at the given sibling position, so tiles appear in the order of the
			// index the caller passes.
			CmpToolMod_T.SetSiblingIndex(index);

			Bg_TinyButton.clickCallback = EquipToolModClicked;

			Refresh();
		}

		public void Refresh()
		{
			Icon_UISprite.spriteName = toolModDef.Icon;
			var equipped = tool.IsEquipped(PlayerManager.CurrentClassInst);
			// A mod is locked while its unlockLevel is above the tool's level. For example, unlock
			// level 5 is locked on a level 3 tool and unlocked on a level 5 tool, since an equal
			// level counts as reached.
			var locked = toolModDef.unlockLevel > tool.level;
			UnlockLevel_UILabel.text = locked ? Game.TEXT("ui_common_level").Replace("{LEVEL}",toolModDef.unlockLevel.ToString()) : string.Empty;
			Icon_UISprite.color = locked ? Colors.DISABLED_COLOR : Colors.NORMAL_COLOR;
			Bg_UISprite.color = locked ? Colors.DISABLED_COLOR : Colors.NORMAL_COLOR;
			var isCurrentMod = tool.equippedModDefId == toolModDef.id;
			// The blue frame needs both conditions: this is the tool's selected mod, and the tool
			// is equipped on the current class. Otherwise the tile uses the achievement frame.
			Bg_UISprite.spriteName = isCurrentMod && equipped ? "frame_blue" : "frame_achievement";
		}

		void EquipToolModClicked()
		{
			var equipped = tool.IsEquipped(PlayerManager.CurrentClassInst);
			var locked = toolModDef.unlockLevel > tool.level;
			var isCurrentMod = tool.equippedModDefId == toolModDef.id;

			//if locked dont do anything
			if (equipped && !locked && !isCurrentMod)
			{
				tool.equippedModDefId = toolModDef.id;
				PlayerManager.SendToolModEquip(tool, toolModDef.id);
				CmpInventoryItem.PlayEquipSound(tool);
				InnerScreenInventory.instance.RefreshUI(false);
			}
		}
	}
}
