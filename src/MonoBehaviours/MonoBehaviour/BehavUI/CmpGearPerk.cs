/*
 * Displays one gear perk: its name coloured by rarity, a description with the numbers for the
 * gear's level filled in, and an optional reroll icon. Spawn creates the object from the prefab
 * and, only on an instance's first use, runs Instafind to collect its child components into the
 * fields. SetContent then fills those fields. Destroy returns the instance to the pool under the
 * same name as Spawn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	public class CmpGearPerk : TinyCmp
	{
		private const string CMP_NAME = "CmpGearPerk";
		private static GameObject prefab;
		/// <summary>
		/// Stays true on an instance after it is reused from the pool, so the component lookup runs
		/// once per instance.
		/// </summary>
		[NonSerialized] public bool instafound;
		[NonSerialized] public TinyLabel PerkName_TinyLabel;
		[NonSerialized] public TinyLabel PerkDesc_TinyLabel;
		[NonSerialized] public Transform CmpGearPerk_T;
		[NonSerialized] public Transform BG_T;
		[NonSerialized] public Transform PerkName_T;
		[NonSerialized] public Transform PerkDesc_T;
		[NonSerialized] public Transform RerollIcon_T;
		[NonSerialized] public Transform StarIcon_T;
		[NonSerialized] public UILabel PerkName_UILabel;
		[NonSerialized] public UILabel PerkDesc_UILabel;
		[NonSerialized] public UISprite BG_UISprite;
		[NonSerialized] public UISprite RerollIcon_UISprite;
		[NonSerialized] public UISprite StarIcon_UISprite;
		[NonSerialized] public UIWidget CmpGearPerk_UIWidget;
		public const int HEIGHT = 30;
		/// <summary>
		/// Stores the last perk given to SetContent so other code can read it after display.
		/// </summary>
		public GearPerkDef gearPerkDef;
		/// <summary>
		/// Set by SetContent; true only when the reroll icon was requested and the perk is not one
		/// of the gear's fixed perk types.
		/// </summary>
		public bool canReroll;

		/// <summary>
		/// Collects the components under gameObject into a dictionary once, then fills each field
		/// from it by name.
		/// </summary>
		private void Instafind()
		{
			Dictionary<string, Component> dictionary;
			InstaFinderUtils.DicAll(gameObject, out dictionary);
			instafound = true;
			PerkName_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("CmpGearPerk", "PerkName_TinyLabel", dictionary);
			PerkDesc_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("CmpGearPerk", "PerkDesc_TinyLabel", dictionary);
			CmpGearPerk_T = InstaFinderUtils.SetField<Transform>("CmpGearPerk", "CmpGearPerk_T", dictionary);
			BG_T = InstaFinderUtils.SetField<Transform>("CmpGearPerk", "BG_T", dictionary);
			PerkName_T = InstaFinderUtils.SetField<Transform>("CmpGearPerk", "PerkName_T", dictionary);
			PerkDesc_T = InstaFinderUtils.SetField<Transform>("CmpGearPerk", "PerkDesc_T", dictionary);
			RerollIcon_T = InstaFinderUtils.SetField<Transform>("CmpGearPerk", "RerollIcon_T", dictionary);
			StarIcon_T = InstaFinderUtils.SetField<Transform>("CmpGearPerk", "StarIcon_T", dictionary);
			PerkName_UILabel = InstaFinderUtils.SetField<UILabel>("CmpGearPerk", "PerkName_UILabel", dictionary);
			PerkDesc_UILabel = InstaFinderUtils.SetField<UILabel>("CmpGearPerk", "PerkDesc_UILabel", dictionary);
			BG_UISprite = InstaFinderUtils.SetField<UISprite>("CmpGearPerk", "BG_UISprite", dictionary);
			RerollIcon_UISprite = InstaFinderUtils.SetField<UISprite>("CmpGearPerk", "RerollIcon_UISprite", dictionary);
			StarIcon_UISprite = InstaFinderUtils.SetField<UISprite>("CmpGearPerk", "StarIcon_UISprite", dictionary);
			CmpGearPerk_UIWidget = InstaFinderUtils.SetField<UIWidget>("CmpGearPerk", "CmpGearPerk_UIWidget", dictionary);
		}

		public static CmpGearPerk Spawn(Transform parent)
		{
			CmpGearPerk cmpGearPerk = UIComponents.ObjFromPrefab<CmpGearPerk>(ref CmpGearPerk.prefab, "CmpGearPerk", parent) as CmpGearPerk;
			// The lookup is skipped when the instance already ran it.
			if (!cmpGearPerk.instafound)
			{
				cmpGearPerk.Instafind();
			}
			return cmpGearPerk;
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, "CmpGearPerk");
		}

		public void SetContent(GearPerkDef gearPerkDef, GearInstance equippedOnGear, int perkIndex, bool showRerollIcon)
		{
			this.gearPerkDef = gearPerkDef;
			// The perk index becomes the sibling index, so perks sort by index under their parent.
			this.CmpGearPerk_T.SetSiblingIndex(perkIndex);
			this.PerkName_UILabel.text = gearPerkDef.Name;
			this.PerkName_TinyLabel.Stroke = gearPerkDef.rarity.GetRarityStrokeType();
			this.PerkName_TinyLabel.Color = gearPerkDef.rarity.GetRarityColorType();
			string text = gearPerkDef.GetDescription(equippedOnGear.level);
			// Placeholders count from one: attribute 0 replaces "{VALUE1}", attribute 1 replaces
			// "{VALUE2}", and so on.
			for (int i = 0; i < gearPerkDef.attributes.Length; i++)
			{
				// The value grows in a straight line from level one. With base 5, growth 2 and
				// level 3 it is 5 + 2 × 2 = 9.
				float num = gearPerkDef.attributes[i].baseValue + gearPerkDef.attributes[i].growthValue * (float)(equippedOnGear.level - 1);
				string oldValue = "{VALUE" + (i + 1).ToString() + "}";
				text = text.Replace(oldValue, num.ToString());
			}
			this.PerkDesc_UILabel.text = text;
			// Cleared first, so the hidden-icon path also leaves canReroll false.
			this.canReroll = false;
			if (showRerollIcon)
			{
				GearDef gearDef = equippedOnGear.GearDef;
				List<int> list = new List<int>
				{
					gearDef.perkType1,
					gearDef.perkType2,
					gearDef.perkType3
				};
				// IndexOf returns -1 when the perk id is none of the three fixed types. Only such
				// a perk counts as rerollable, and the icon shows only for it.
				int num2 = list.IndexOf(gearPerkDef.id);
				this.canReroll = (num2 == -1);
				this.RerollIcon_UISprite.gameObject.SetActive(this.canReroll);
			}
			else
			{
				this.RerollIcon_UISprite.gameObject.SetActive(false);
			}
		}
	}
}
