/*
 * Fills the character-stats panel from PlayerManager and Game.player: class name, level and icon,
 * a badge for new classes, the HP/AP labels and one row for each displayed attribute. RefreshStats
 * has two modes. With no equippable gear selected, it shows the current values. When an inventory
 * slot holds gear the current class can equip, it shows signed changes with arrows and colours.
 * Destroy ends the base deactivation before returning the object to its pool.
 */
using System;
using UnityEngine;



namespace CALNEVEL
{
	public partial class CmpCharacterStats : TinyCmp
	{
		/// <summary>
		/// Implementation of IDestroyable
		/// </summary>
		public override void Destroy ()
		{
			// Call base class to finish deactivate process.
			base.Destroy();

			// Despawn from object pool.
			ObjectPooling.Despawn(this, CMP_NAME);
		}

		/// <summary>
		/// Builds the small class icon name from the current class, in lower case; for instance, a
		/// class whose ToString gives "Abc" yields "class_icon_abc_sm".
		/// </summary>
		public static string GetMiniIconName()
		{
			string name = PlayerManager.CurrentCharacterClass.ToString().ToLower();
			return "class_icon_" + name + "_sm";
		}

		public void Refresh()
		{
			HINFOClassName_UILabel.text = PlayerManager.PlayerClassNameString;
			HINFOClassLv_UILabel.text = PlayerManager.PlayerLevelString;
			ClassIcon_UISprite.spriteName = GetMiniIconName();
		}

		public bool CheckForNewClasses()
		{
			bool foundNew = PlayerManager.AnyNewClasses();
			// The badge stays visible only while PlayerManager reports new classes; the result is
			// also returned so callers can act on it.
			new_Class_Icon_UISprite.gameObject.SetActive(foundNew);
			return foundNew;
		}

		public void RefreshStats(CmpInventorySlot selectedInventorySlot = null)
		{
			CharacterClassInst currentClass = PlayerManager.CurrentClassInst;

			// If the Hilited Item is not null and is a Gear and the Current Class can use the Hilited gear
			if (selectedInventorySlot != null && selectedInventorySlot.data is GearInstance && currentClass.CanEquipGearSubtype((selectedInventorySlot.data as GearInstance).GearDef.subtype))
			{

				GearInstance newGear = selectedInventorySlot.data as GearInstance;
				Attributes current = Game.player.GetCurrentPlayerAttributes();
				// delta is the change from the current attributes to those the player would have
				// while wearing newGear.
				Attributes delta = Game.player.GetPlayerAttributesWithOtherGear(newGear).AttributeChange(current);

				UpdateStatLabelWithDelta(Attrib.Health, current, delta, HpLabel_UILabel, HpLabel_TinyLabel, HPminiIcon_UISprite);
				UpdateStatLabelWithDelta(Attrib.AbilityPoints, current, delta, ApLabel_UILabel, ApLabel_TinyLabel, APminiIcon_UISprite);

				// Row i shows displayAttribs[i], so that array must have no more than the 10
				// entries in Stats.
				for (int i = 0; i < Game.displayAttribs.Length; i++)
				{
					var attribute = Game.displayAttribs[i];

					string nameString = attribute.ToString();
					Attrib attrib = (Attrib)attribute;
					bool buffed = current.GetAttributeTimeBuffed(attrib);
					int currentValue = Mathf.RoundToInt(current.GetAttributeValue(attrib));
					int deltaValue = Mathf.RoundToInt(delta.GetAttributeValue(attrib));
					// A delta of 0 shows the current value with no arrow. A delta of 3 shows "+3"
					// and the increase icon, and a delta of -2 shows "-2" and the decrease icon.
					string spriteName = deltaValue == 0 ? string.Empty : deltaValue > 0 ? "icon_attr_increase" : "icon_attr_decrease";
					string valueString = deltaValue == 0 ? currentValue.ToString() :
																deltaValue > 0 ? "+" + deltaValue.ToString() : deltaValue.ToString();

					Stats[i].SetProperties(nameString, valueString, spriteName, buffed);
				}

			}
			else {

				// Without equippable gear, the rows show rounded current values and every arrow
				// sprite is cleared.
				var current = Game.player.GetCurrentPlayerAttributes();

				for (int i = 0; i < Game.displayAttribs.Length; i++)
				{
					var attribute = Game.displayAttribs[i];

					string nameString = attribute.ToString();
					Attrib attrib = (Attrib)attribute;
					bool buffed = Game.player.attributes.GetAttributeTimeBuffed(attrib);
					int currentValue = Mathf.RoundToInt(current.GetAttributeValue(attrib));

					Stats[i].SetProperties(nameString, currentValue.ToString(), string.Empty, buffed);
				}

				// These calls reset the colours and arrows that a comparison may have set on the
				// HP/AP labels.
				UpdateStatLabel(Attrib.Health, current, HpLabel_UILabel, HpLabel_TinyLabel, HPminiIcon_UISprite);
				UpdateStatLabel(Attrib.AbilityPoints, current, ApLabel_UILabel, ApLabel_TinyLabel, APminiIcon_UISprite);
			}
		}

		private void UpdateStatLabel(Attrib attrib,  Attributes current, UILabel label, TinyLabel tinyLabel, UISprite miniArrow)
		{
			// Mathf.RoundToInt rounds halves to the even number, so 2.5 shows as 2 and 3.5 as 4.
			int currentValue = Mathf.RoundToInt(current.GetAttributeValue(attrib));

			label.text = currentValue.ToString();
			tinyLabel.SetColorAndStroke(UILabelColorType.White, UILabelStrokeType.Black);
			// An empty sprite name hides any arrow left over from an earlier comparison.
			miniArrow.spriteName = string.Empty;
		}

		private void UpdateStatLabelWithDelta(Attrib attrib, Attributes current, Attributes delta, UILabel label, TinyLabel tinyLabel, UISprite miniArrow)
		{
			var currentValue = Mathf.RoundToInt(current.GetAttributeValue(attrib));
			var deltaValue = Mathf.RoundToInt(delta.GetAttributeValue(attrib));

			UILabelStyle style = tinyLabel.newStyle;
			string spriteName = string.Empty;

			// With no change, the label shows the current value in white with a black stroke, and
			// the empty sprite name clears the arrow.
			if (deltaValue == 0)
			{
				style.color = UILabelColorType.White;
				style.stroke = UILabelStrokeType.Black;

				label.text = currentValue.ToString();
			}
			else
			{
				if (deltaValue < 0)
				{
					style.color = UILabelColorType.Red;
					style.stroke = UILabelStrokeType.Red;
				}
				else
				{
					style.color = UILabelColorType.Green;
					style.stroke = UILabelStrokeType.DarkGreen;
				}
			
				// A delta of -4 gives "-4" in red with a red stroke, and a delta of 4 gives "+4"
				// in green with a dark green stroke; only positive values get an explicit sign.
				label.text = deltaValue > 0 ? "+" + deltaValue.ToString() : deltaValue.ToString();
				spriteName = deltaValue > 0 ? "icon_attr_increase" : "icon_attr_decrease";
			}
			
			// The edited style is applied through the NewStyle property once its colour and stroke
			// have been chosen.
			tinyLabel.NewStyle = style;
			miniArrow.spriteName = spriteName;
		}
	}
}
