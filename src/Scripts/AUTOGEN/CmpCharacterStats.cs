/*
 * Generated half of CmpCharacterStats that caches references to the components in the
 * character-stats prefab. Spawn in the other half of the class calls Instafind once per instance,
 * and the hero icon, HP/AP labels, mini arrows, class name and level labels, stat grids and
 * buttons used elsewhere in the class are then read from these fields. Every field is filled the
 * same way: InstaFinderUtils.DicAll builds a string-keyed map of Components for this gameObject,
 * and SetField looks up each entry by a key that matches the field's own name.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace CALNEVEL
{
	public partial class CmpCharacterStats : TinyCmp
	{
		/// <summary>
		/// Passed as the first argument to every SetField call, and used by Spawn and Destroy to
		/// name the prefab and the pool entry.
		/// </summary>
		private const string CMP_NAME = "CmpCharacterStats";
		/// <summary>
		/// Static, so every instance of the class shares it; Spawn passes it by ref to
		/// UIComponents.ObjFromPrefab.
		/// </summary>
		private static GameObject prefab;
		
		// -- Fields -- // 
		[NonSerialized]public bool instafound;
		/// <summary>
		/// All cached references are NonSerialized, so Unity neither saves them nor fills them from
		/// the Inspector; in the shown code only Instafind assigns them.
		/// </summary>
		[NonSerialized]public BoxCollider2D HeroStatsButton_BoxCollider2D;
		[NonSerialized]public BoxCollider2D HeroButton_BoxCollider2D;
		[NonSerialized]public TinyButton HeroStatsButton_TinyButton;
		[NonSerialized]public TinyButton HeroButton_TinyButton;
		[NonSerialized]public TinyLabel HpLabel_TinyLabel;
		[NonSerialized]public TinyLabel ApLabel_TinyLabel;
		[NonSerialized]public TinyLabel HINFOClassName_TinyLabel;
		[NonSerialized]public TinyLabel HINFOClassLv_TinyLabel;
		[NonSerialized]public TinyUIAnim new_Class_Icon_TinyUIAnim;
		/// <summary>
		/// Each _T field holds the Transform of the object whose name comes before the suffix, and
		/// the other suffixes give the component type cached from that same object.
		/// </summary>
		[NonSerialized]public Transform CmpCharacterStats_T;
		[NonSerialized]public Transform HeroInfo_T;
		[NonSerialized]public Transform HeroIcon_T;
		[NonSerialized]public Transform HpIcon_T;
		[NonSerialized]public Transform HpLabel_T;
		[NonSerialized]public Transform HPminiIcon_T;
		[NonSerialized]public Transform ApIcon_T;
		[NonSerialized]public Transform ApLabel_T;
		[NonSerialized]public Transform APminiIcon_T;
		[NonSerialized]public Transform HeroMiniBar_T;
		[NonSerialized]public Transform HINFOClassName_T;
		[NonSerialized]public Transform HINFOClassLv_T;
		[NonSerialized]public Transform HeroStats_T;
		[NonSerialized]public Transform HeroStatsButton_T;
		[NonSerialized]public Transform GridStatsLeft_T;
		[NonSerialized]public Transform GridStatsRight_T;
		[NonSerialized]public Transform HeroButton_T;
		[NonSerialized]public Transform ClassIcon_T;
		[NonSerialized]public Transform new_Class_Icon_T;
		/// <summary>
		/// Component fields follow the same Name_Type pattern as the Transform fields; the string
		/// given to SetField must match the field name exactly.
		/// </summary>
		[NonSerialized]public UIDragScrollView HeroStatsButton_UIDragScrollView;
		[NonSerialized]public UIGrid GridStatsLeft_UIGrid;
		[NonSerialized]public UIGrid GridStatsRight_UIGrid;
		[NonSerialized]public UILabel HpLabel_UILabel;
		[NonSerialized]public UILabel ApLabel_UILabel;
		[NonSerialized]public UILabel HINFOClassName_UILabel;
		[NonSerialized]public UILabel HINFOClassLv_UILabel;
		[NonSerialized]public UISprite HpIcon_UISprite;
		[NonSerialized]public UISprite HPminiIcon_UISprite;
		[NonSerialized]public UISprite ApIcon_UISprite;
		[NonSerialized]public UISprite APminiIcon_UISprite;
		[NonSerialized]public UISprite HeroStatsButton_UISprite;
		[NonSerialized]public UISprite HeroButton_UISprite;
		[NonSerialized]public UISprite ClassIcon_UISprite;
		[NonSerialized]public UISprite new_Class_Icon_UISprite;
		[NonSerialized]public UITexture HeroIcon_UITexture;
		
		// -- Methods -- // 
		
		/// <summary>
		/// Insta-find objects so they are accessible via code.
		/// </summary>
		private void Instafind()
		{
			// The map is filled once here, and every SetField call below reads from it, so no
			// lookup walks the hierarchy again.
			Dictionary<string, Component> cmps;
			InstaFinderUtils.DicAll(gameObject, out cmps);
			// The flag is set before any field is assigned, so Spawn treats the instance as found
			// even if some of the lookups below come back empty.
			instafound = true;
			// Lookups do not depend on each other, so their order does not matter; adding a
			// component means adding a field and a matching line here.
			HeroStatsButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(CMP_NAME, "HeroStatsButton_BoxCollider2D", cmps);
			HeroButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(CMP_NAME, "HeroButton_BoxCollider2D", cmps);
			HeroStatsButton_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "HeroStatsButton_TinyButton", cmps);
			HeroButton_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "HeroButton_TinyButton", cmps);
			HpLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "HpLabel_TinyLabel", cmps);
			ApLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "ApLabel_TinyLabel", cmps);
			HINFOClassName_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "HINFOClassName_TinyLabel", cmps);
			HINFOClassLv_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "HINFOClassLv_TinyLabel", cmps);
			new_Class_Icon_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>(CMP_NAME, "new_Class_Icon_TinyUIAnim", cmps);
			// The root Transform is looked up by key like every other object, not read from the
			// component's own transform property.
			CmpCharacterStats_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CmpCharacterStats_T", cmps);
			HeroInfo_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "HeroInfo_T", cmps);
			HeroIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "HeroIcon_T", cmps);
			HpIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "HpIcon_T", cmps);
			HpLabel_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "HpLabel_T", cmps);
			HPminiIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "HPminiIcon_T", cmps);
			ApIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ApIcon_T", cmps);
			ApLabel_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ApLabel_T", cmps);
			APminiIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "APminiIcon_T", cmps);
			HeroMiniBar_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "HeroMiniBar_T", cmps);
			HINFOClassName_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "HINFOClassName_T", cmps);
			HINFOClassLv_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "HINFOClassLv_T", cmps);
			HeroStats_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "HeroStats_T", cmps);
			HeroStatsButton_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "HeroStatsButton_T", cmps);
			GridStatsLeft_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "GridStatsLeft_T", cmps);
			GridStatsRight_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "GridStatsRight_T", cmps);
			HeroButton_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "HeroButton_T", cmps);
			ClassIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ClassIcon_T", cmps);
			new_Class_Icon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "new_Class_Icon_T", cmps);
			// From here on the lookups cache UI widget types such as drag-scroll views, grids,
			// labels and sprites, which Initialize, Refresh and RefreshStats use.
			HeroStatsButton_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>(CMP_NAME, "HeroStatsButton_UIDragScrollView", cmps);
			GridStatsLeft_UIGrid = InstaFinderUtils.SetField<UIGrid>(CMP_NAME, "GridStatsLeft_UIGrid", cmps);
			GridStatsRight_UIGrid = InstaFinderUtils.SetField<UIGrid>(CMP_NAME, "GridStatsRight_UIGrid", cmps);
			HpLabel_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "HpLabel_UILabel", cmps);
			ApLabel_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "ApLabel_UILabel", cmps);
			HINFOClassName_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "HINFOClassName_UILabel", cmps);
			HINFOClassLv_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "HINFOClassLv_UILabel", cmps);
			HpIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "HpIcon_UISprite", cmps);
			HPminiIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "HPminiIcon_UISprite", cmps);
			ApIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "ApIcon_UISprite", cmps);
			APminiIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "APminiIcon_UISprite", cmps);
			HeroStatsButton_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "HeroStatsButton_UISprite", cmps);
			HeroButton_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "HeroButton_UISprite", cmps);
			ClassIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "ClassIcon_UISprite", cmps);
			new_Class_Icon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "new_Class_Icon_UISprite", cmps);
			// The last lookup is the hero icon texture; it is the only UITexture cached here.
			HeroIcon_UITexture = InstaFinderUtils.SetField<UITexture>(CMP_NAME, "HeroIcon_UITexture", cmps);
		}
	}
}
