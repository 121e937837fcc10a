using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The minecart jump meter of the HUD. Prefab Resources/UI/Components/CmpMinecartJumpBar: a UIWidget on the root and
	/// a child "Bar" (UISprite, filled) showing how long the jump is held.
	/// </summary>
	public class CmpMinecartJumpBar : TinyCmp
	{
		const string CMP_NAME = "CmpMinecartJumpBar";
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public UIWidget CmpMinecartJumpBar_UIWidget;
		[NonSerialized] public UISprite Bar_UISprite;

		public static CmpMinecartJumpBar Spawn(Transform parent)
		{
			CmpMinecartJumpBar cmp = UIComponents.ObjFromPrefab<CmpMinecartJumpBar>(ref prefab, CMP_NAME, parent) as CmpMinecartJumpBar;
			if (!cmp.instafound)
			{
				Dictionary<string, Component> dic;
				InstaFinderUtils.DicAll(cmp.gameObject, out dic);
				cmp.instafound = true;
				cmp.CmpMinecartJumpBar_UIWidget = InstaFinderUtils.SetField<UIWidget>(CMP_NAME, "CmpMinecartJumpBar_UIWidget", dic);
				cmp.Bar_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Bar_UISprite", dic);
			}
			cmp.UpdateBars(0f);
			return cmp;
		}

		public void UpdateBars(float percent)
		{
			Bar_UISprite.fillAmount = Mathf.Clamp01(percent);
			CmpMinecartJumpBar_UIWidget.alpha = percent > 0f ? 1f : 0f;
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
