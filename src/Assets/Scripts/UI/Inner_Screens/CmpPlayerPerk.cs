using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// A player perk of the handbook: its name, locked until earned, and whether it is active; the activate button
	/// switches it on (while fewer than the maximum are active) or off. Prefab Resources/UI/Components/CmpPlayerPerk:
	/// children "ActivateButton" (TinyButton, UISprite, BoxCollider2D), "Name" (UILabel), "Active", "Lock", "NewIcon".
	/// </summary>
	public class CmpPlayerPerk : TinyCmp
	{
		const string CMP_NAME = "CmpPlayerPerk";
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public TinyButton ActivateButton_TinyButton;
		[NonSerialized] public UILabel Name_UILabel;
		[NonSerialized] public Transform Active_T;
		[NonSerialized] public Transform Lock_T;
		[NonSerialized] public Transform NewIcon_T;
		[NonSerialized] public int index;
		[NonSerialized] public PlayerPerkDef perkDef;

		Action _onChanged;
		Action _onMaxed;

		public static CmpPlayerPerk Spawn(Transform parent)
		{
			CmpPlayerPerk cmp = UIComponents.ObjFromPrefab<CmpPlayerPerk>(ref prefab, CMP_NAME, parent) as CmpPlayerPerk;
			if (!cmp.instafound)
			{
				Dictionary<string, Component> dic;
				InstaFinderUtils.DicAll(cmp.gameObject, out dic);
				cmp.instafound = true;
				cmp.ActivateButton_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "ActivateButton_TinyButton", dic);
				cmp.Name_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Name_UILabel", dic);
				cmp.Active_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Active_T", dic);
				cmp.Lock_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Lock_T", dic);
				cmp.NewIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "NewIcon_T", dic);
			}
			return cmp;
		}

		// as many slots as perks, numbered in order; onChanged runs when one is switched, onMaxed when too many would be on
		public static void Populate(List<CmpPlayerPerk> slots, Transform parent, int count, Action onChanged, Action onMaxed)
		{
			UIComponents.CleanupTinyCmpList(slots);
			for (int i = 0; i < count; i++)
			{
				CmpPlayerPerk slot = Spawn(parent);
				slot.index = i;
				slot._onChanged = onChanged;
				slot._onMaxed = onMaxed;
				slots.Add(slot);
			}
		}

		public void SetContent(PlayerPerkDef def)
		{
			perkDef = def;
			Refresh();
		}

		public void Refresh()
		{
			PlayerPerkInst inst = PlayerManager.GetPlayerPerkInstance(perkDef.id);
			Name_UILabel.text = perkDef.LocalizedName;
			Lock_T.gameObject.SetActive(inst == null);
			Active_T.gameObject.SetActive(inst != null && inst.active);
			NewIcon_T.gameObject.SetActive(inst != null && inst.isNew);
			ActivateButton_TinyButton.EnableButton(inst != null);
		}

		public void ToggleActive()
		{
			PlayerPerkInst inst = PlayerManager.GetPlayerPerkInstance(perkDef.id);
			if (inst == null)
			{
				return;
			}
			if (!inst.active && PlayerManager.GetNumberOfActivePerks() >= DefManager.globalPlayerDataFile.maxActivePerkAmount)
			{
				if (_onMaxed != null)
				{
					_onMaxed();
				}
				return;
			}
			inst.active = !inst.active;
			Refresh();
			if (_onChanged != null)
			{
				_onChanged();
			}
		}

		public void SetNotNew()
		{
			PlayerPerkInst inst = PlayerManager.GetPlayerPerkInstance(perkDef.id);
			if (inst != null)
			{
				inst.isNew = false;
			}
			NewIcon_T.gameObject.SetActive(false);
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
