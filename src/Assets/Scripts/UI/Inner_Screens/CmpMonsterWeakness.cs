using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// A damage type a monster is strong or weak against, with the percentage; hidden behind "?" until the player has
	/// killed one. Prefab Resources/UI/Components/CmpMonsterWeakness: children "Icon" (UISprite), "Amount" (UILabel).
	/// </summary>
	public class CmpMonsterWeakness : TinyCmp
	{
		const string CMP_NAME = "CmpMonsterWeakness";
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public UISprite Icon_UISprite;
		[NonSerialized] public UILabel Amount_UILabel;

		public static CmpMonsterWeakness Spawn(Transform parent)
		{
			CmpMonsterWeakness cmp = UIComponents.ObjFromPrefab<CmpMonsterWeakness>(ref prefab, CMP_NAME, parent) as CmpMonsterWeakness;
			if (!cmp.instafound)
			{
				Dictionary<string, Component> dic;
				InstaFinderUtils.DicAll(cmp.gameObject, out dic);
				cmp.instafound = true;
				cmp.Icon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Icon_UISprite", dic);
				cmp.Amount_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Amount_UILabel", dic);
			}
			return cmp;
		}

		public void SetContent(MonsterDamageModifier modifier, bool unknown)
		{
			Icon_UISprite.spriteName = "icon_damage_" + modifier.damageType.ToString().ToLower();
			Amount_UILabel.text = unknown ? "?" : Mathf.RoundToInt(Mathf.Abs(modifier.amount) * 100f).ToString() + "%";
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
