using System;
using System.Collections;
using System.Collections.Generic;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// A material needed for an upgrade: its icon in its frame and the count needed, red when the player lacks it.
	/// Prefab Resources/UI/Components/CmpUpgradeMat: a UIWidget on the root; children "Icon", "Frame" (UISprite),
	/// "Count" (UILabel, TinyLabel).
	/// </summary>
	public class CmpUpgradeMat : TinyCmp
	{
		const string CMP_NAME = "CmpUpgradeMat";
		public const float SHOW_TIME = 0.15f;
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public UIWidget CmpUpgradeMat_UIWidget;
		[NonSerialized] public UISprite Icon_UISprite;
		[NonSerialized] public UISprite Frame_UISprite;
		[NonSerialized] public UILabel Count_UILabel;
		[NonSerialized] public TinyLabel Count_TinyLabel;
		[NonSerialized] public ItemDef itemDef;

		public static CmpUpgradeMat Spawn(Transform parent)
		{
			CmpUpgradeMat cmp = UIComponents.ObjFromPrefab<CmpUpgradeMat>(ref prefab, CMP_NAME, parent) as CmpUpgradeMat;
			if (!cmp.instafound)
			{
				Dictionary<string, Component> dic;
				InstaFinderUtils.DicAll(cmp.gameObject, out dic);
				cmp.instafound = true;
				cmp.CmpUpgradeMat_UIWidget = InstaFinderUtils.SetField<UIWidget>(CMP_NAME, "CmpUpgradeMat_UIWidget", dic);
				cmp.Icon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Icon_UISprite", dic);
				cmp.Frame_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Frame_UISprite", dic);
				cmp.Count_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Count_UILabel", dic);
				cmp.Count_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "Count_TinyLabel", dic);
			}
			cmp.CmpUpgradeMat_UIWidget.alpha = 0f;
			return cmp;
		}

		public void SetContent(UIAtlas atlas, string iconName, string frameName, int count, bool hasEnough, ItemDef def)
		{
			itemDef = def;
			Icon_UISprite.atlas = atlas;
			Icon_UISprite.spriteName = iconName;
			Frame_UISprite.atlas = atlas;
			Frame_UISprite.spriteName = frameName;
			Count_UILabel.text = "x" + count.ToString();
			Count_TinyLabel.Color = hasEnough ? UILabelColorType.White : UILabelColorType.Red;
		}

		public IEnumerator ShowContentsCR()
		{
			transform.Pop(SHOW_TIME, SHOW_TIME);
			yield return Coroutines.Fade(CmpUpgradeMat_UIWidget, 0f, 1f, SHOW_TIME);
		}

		public IEnumerator HideCR()
		{
			yield return Coroutines.Fade(CmpUpgradeMat_UIWidget, 1f, 0f, SHOW_TIME);
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
