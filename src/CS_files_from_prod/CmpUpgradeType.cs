using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// A value that an upgrade raises: its description, a bar with the current value and a glowing part up to the
	/// value after the upgrade, and the new amount. Prefab Resources/UI/Components/CmpUpgradeType: children "Desc",
	/// "Amount" (UILabel), "Bar", "GlowBar" (UISprite, filled).
	/// </summary>
	public class CmpUpgradeType : TinyCmp
	{
		const string CMP_NAME = "CmpUpgradeType";
		public const float FILL_TIME = 0.3f;
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public UILabel Desc_UILabel;
		[NonSerialized] public UILabel Amount_UILabel;
		[NonSerialized] public UISprite Bar_UISprite;
		[NonSerialized] public UISprite GlowBar_UISprite;

		UpgradeDesc _desc;

		public static CmpUpgradeType Spawn(Transform parent)
		{
			CmpUpgradeType cmp = UIComponents.ObjFromPrefab<CmpUpgradeType>(ref prefab, CMP_NAME, parent) as CmpUpgradeType;
			if (!cmp.instafound)
			{
				Dictionary<string, Component> dic;
				InstaFinderUtils.DicAll(cmp.gameObject, out dic);
				cmp.instafound = true;
				cmp.Desc_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Desc_UILabel", dic);
				cmp.Amount_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Amount_UILabel", dic);
				cmp.Bar_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Bar_UISprite", dic);
				cmp.GlowBar_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "GlowBar_UISprite", dic);
			}
			return cmp;
		}

		public void SetContent(UpgradeDesc desc, string barSprite, string glowBarSprite, float startRatio, float endRatio, string amount)
		{
			_desc = desc;
			Desc_UILabel.text = LocalizationManager.GetText(desc.descToken);
			Amount_UILabel.text = amount;
			Bar_UISprite.spriteName = barSprite;
			GlowBar_UISprite.spriteName = glowBarSprite;
			Bar_UISprite.fillAmount = startRatio;
			GlowBar_UISprite.fillAmount = endRatio;
		}

		// the bar fills up to the value of the level just reached
		public void Upgrade(int level)
		{
			Game.StartCR(FillCR(Bar_UISprite.fillAmount, _desc.GetRatio(level + 1)));
		}

		IEnumerator FillCR(float from, float to)
		{
			for (float t = 0f; t < FILL_TIME; t += Time.deltaTime)
			{
				Bar_UISprite.fillAmount = Mathf.Lerp(from, to, t / FILL_TIME);
				yield return null;
			}
			Bar_UISprite.fillAmount = to;
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
