using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// A monster of the bestiary list: its icon, dark until the player has killed one, and the selected frame.
	/// Prefab Resources/UI/Components/CmpBeastSlot: children "Bg" (TinyButton, UISprite, BoxCollider2D), "Icon" (UISprite),
	/// "Selected".
	/// </summary>
	public class CmpBeastSlot : TinyCmp
	{
		const string CMP_NAME = "CmpBeastSlot";
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public TinyButton Bg_TinyButton;
		[NonSerialized] public UISprite Icon_UISprite;
		[NonSerialized] public Transform Selected_T;
		[NonSerialized] public int selectionIndex;
		[NonSerialized] public MonsterDef monsterDef;

		public static CmpBeastSlot Spawn(Transform parent)
		{
			CmpBeastSlot cmp = UIComponents.ObjFromPrefab<CmpBeastSlot>(ref prefab, CMP_NAME, parent) as CmpBeastSlot;
			if (!cmp.instafound)
			{
				Dictionary<string, Component> dic;
				InstaFinderUtils.DicAll(cmp.gameObject, out dic);
				cmp.instafound = true;
				cmp.Bg_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "Bg_TinyButton", dic);
				cmp.Icon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Icon_UISprite", dic);
				cmp.Selected_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Selected_T", dic);
			}
			return cmp;
		}

		public void SetContent(int index, MonsterDef def, Action onClick)
		{
			selectionIndex = index;
			monsterDef = def;
			Bg_TinyButton.clickCallback = onClick;
			Refresh();
		}

		public void Refresh()
		{
			Icon_UISprite.spriteName = monsterDef.IconLarge;
			Icon_UISprite.color = PlayerManager.monsterMastery.HasKilledMonster(monsterDef.id) ? Color.white : Colors.MASSIVELY_DISABLED_COLOR;
		}

		public void SetSelected(bool selected)
		{
			Selected_T.gameObject.SetActive(selected);
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
