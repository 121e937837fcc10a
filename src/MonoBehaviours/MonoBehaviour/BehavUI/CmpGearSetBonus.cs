/*
 * Displays one row of a gear set bonus: the number of pieces needed, shown in Roman numerals, and
 * the perk description at the set's average level. The row uses active styling when enough pieces
 * are worn. Spawn names and orders the row by index and looks up its children the first time an
 * instance is used.
 */
using UnityEngine;

namespace CALNEVEL
{
	public class CmpGearSetBonus : TinyCmp
	{
		public static GameObject prefab;
		public const string CMP_NAME = "CmpGearSetBonus";
		/// <summary>
		/// Fixed row height value that callers can read.
		/// </summary>
		public const int HEIGHT = 21;
		public UISprite bg;
		public UILabel levelLabel;
		public TinyLabel levelTinyLabel;
		public UILabel bonusLabel;
		public TinyLabel bonusTinyLabel;
		public UISprite icon;

		public static CmpGearSetBonus Spawn(Transform parent, int index)
		{
			CmpGearSetBonus cmpGearSetBonus = UIComponents.ObjFromPrefab<CmpGearSetBonus>(ref CmpGearSetBonus.prefab, "CmpGearSetBonus", parent) as CmpGearSetBonus;
			if (cmpGearSetBonus != null)
			{
				// The index goes into the object name and the sibling index, so rows with
				// different indices get different names and keep index order.
				cmpGearSetBonus.transform.name = "CmpGearSetBonus_" + index;
				cmpGearSetBonus.transform.SetSiblingIndex(index);
				// A null bg means the child lookups have not run on this instance yet; a reused
				// instance keeps the references it found before.
				if (cmpGearSetBonus.bg == null)
				{
					cmpGearSetBonus.bg = cmpGearSetBonus.transform.Find("Bg").GetComponent<UISprite>();
					cmpGearSetBonus.levelLabel = cmpGearSetBonus.transform.Find("LevelLabel").GetComponent<UILabel>();
					cmpGearSetBonus.levelTinyLabel = cmpGearSetBonus.levelLabel.transform.GetComponent<TinyLabel>();
					cmpGearSetBonus.bonusLabel = cmpGearSetBonus.transform.Find("BonusLabel").GetComponent<UILabel>();
					cmpGearSetBonus.bonusTinyLabel = cmpGearSetBonus.bonusLabel.transform.GetComponent<TinyLabel>();
					cmpGearSetBonus.icon = cmpGearSetBonus.transform.Find("Icon").GetComponent<UISprite>();
				}
			}
			return cmpGearSetBonus;
		}

		public void SetContent(GearSetBonusDef bonus, int numGearForSet, int averageGearSetLevel)
		{
			// Shows how many pieces the bonus needs, for example 3 as "III".
			this.levelLabel.text = bonus.numGear.ToRomanNumerals();
			GearPerkDef gearPerkDef = DefManager.GetGearPerkDef(bonus.gearPerkDefId);
			this.bonusLabel.text = gearPerkDef.GetDescription(averageGearSetLevel);
			// The bonus is active once the worn count reaches the requirement. With 2 of 3 pieces
			// it stays inactive: dark grey panel, inactive icon, yellow text with brown stroke.
			// With 3 it switches to green, white text and dark brown stroke.
			bool flag = numGearForSet >= bonus.numGear;
			this.bg.spriteName = ((!flag) ? "panel_simple_darkgray" : "panel_simple_green");
			this.icon.spriteName = ((!flag) ? "icon_set_level_inactive" : "icon_set_level_active");
			UILabelColorType colorType = (!flag) ? UILabelColorType.Yellow : UILabelColorType.White;
			UILabelStrokeType stroke = (!flag) ? UILabelStrokeType.Brown : UILabelStrokeType.DarkBrown;
			this.levelTinyLabel.SetColorAndStroke(colorType, stroke);
			this.bonusTinyLabel.SetColorAndStroke(colorType, stroke);
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, "CmpGearSetBonus");
		}
	}
}
