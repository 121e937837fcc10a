using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The minecart combo meter. Prefab Resources/UI/Components/CmpComboMeter: children "Level" (UILabel) showing the
	/// combo level, "Fill" (UISprite, filled) showing the coins toward the next level, "Max" (shown at the top level).
	/// </summary>
	public class CmpComboMeter : TinyCmp
	{
		const string CMP_NAME = "CmpComboMeter";
		static GameObject prefab;

		[NonSerialized] public bool instafound;
		[NonSerialized] public UILabel Level_UILabel;
		[NonSerialized] public UISprite Fill_UISprite;
		[NonSerialized] public Transform Level_T;
		[NonSerialized] public Transform Max_T;

		int _level = -1;

		public static CmpComboMeter Spawn(Transform parent)
		{
			CmpComboMeter cmp = UIComponents.ObjFromPrefab<CmpComboMeter>(ref prefab, CMP_NAME, parent) as CmpComboMeter;
			if (!cmp.instafound)
			{
				Dictionary<string, Component> dic;
				InstaFinderUtils.DicAll(cmp.gameObject, out dic);
				cmp.instafound = true;
				cmp.Level_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Level_UILabel", dic);
				cmp.Fill_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Fill_UISprite", dic);
				cmp.Level_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Level_T", dic);
				cmp.Max_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Max_T", dic);
			}
			return cmp;
		}

		public void SetStats(int comboTick, int comboLevel, bool maxLevel)
		{
			int ticksPerLevel = MinecartMadness.mmDef != null ? MinecartMadness.mmDef.comboCoinsReq : 0;
			Fill_UISprite.fillAmount = maxLevel ? 1f : (ticksPerLevel > 0 ? Mathf.Clamp01(comboTick / (float)ticksPerLevel) : 0f);
			Level_UILabel.text = "x" + (comboLevel + 1).ToString();
			Max_T.gameObject.SetActive(maxLevel);
			if (comboLevel != _level && _level >= 0)
			{
				Level_T.Pop(0.1f, 0.1f);
			}
			_level = comboLevel;
		}

		public override void Destroy()
		{
			base.Destroy();
			_level = -1;
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
