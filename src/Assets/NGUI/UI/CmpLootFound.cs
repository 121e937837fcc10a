/*
 * Displays found loot as a titled, scrollable NGUI grid of CmpLootItem entries. Spawn takes the
 * widget from its prefab and resolves its parts once; SetContent then rebuilds the entries for a
 * given list and refits the scroll view. _cmpLootItems holds the spawned entries between calls so
 * that the next SetContent can clean them up.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

namespace CALNEVEL{
public class CmpLootFound: TinyCmp{
	// public
	[NonSerialized]
	public bool instafound;
	/// <summary>
	/// These component references are not serialized; Instafind fills them at runtime from the
	/// spawned hierarchy.
	/// </summary>
	[NonSerialized]
	public BoxCollider2D LootScrollBar_FG_BoxCollider2D;
	[NonSerialized]
	public TinyLabel Title_TinyLabel;
	[NonSerialized]
	public Transform CmpLootFound_T;
	[NonSerialized]
	public Transform Bg_T;
	[NonSerialized]
	public Transform LootScrollBar_T;
	[NonSerialized]
	public Transform LootScrollBar_BG_T;
	[NonSerialized]
	public Transform FiligreeLeft_T;
	[NonSerialized]
	public Transform FiligreeRight_T;
	[NonSerialized]
	public Transform TitleBg_T;
	[NonSerialized]
	public Transform Title_T;
	[NonSerialized]
	public Transform LootScrollBar_FG_T;
	[NonSerialized]
	public Transform LootScroll_T;
	[NonSerialized]
	public Transform LootGrid_T;
	[NonSerialized]
	public UIGrid LootGrid_UIGrid;
	[NonSerialized]
	public UILabel Title_UILabel;
	[NonSerialized]
	public UIPanel LootScrollBar_UIPanel;
	[NonSerialized]
	public UIPanel LootScroll_UIPanel;
	[NonSerialized]
	public UIScrollBar LootScrollBar_UIScrollBar;
	[NonSerialized]
	public UIScrollView LootScroll_UIScrollView;
	[NonSerialized]
	public UISprite Bg_UISprite;
	[NonSerialized]
	public UISprite LootScrollBar_BG_UISprite;
	[NonSerialized]
	public UISprite FiligreeLeft_UISprite;
	[NonSerialized]
	public UISprite FiligreeRight_UISprite;
	[NonSerialized]
	public UISprite TitleBg_UISprite;
	[NonSerialized]
	public UISprite LootScrollBar_FG_UISprite;
	private const string CMP_NAME = "CmpLootFound";

	// Other
	private static GameObject prefab;
	/// <summary>
	/// SetField finds each field by a key equal to its own name in a dictionary of the object's
	/// components. instafound records that this was done, so a reused instance skips the lookup.
	/// </summary>
	private void Instafind(){
		System.Collections.Generic.Dictionary<string, Component> dic;
		InstaFinderUtils.DicAll(gameObject, out dic);
		instafound = true;
		//	BoxCollider2D LootScrollBar_FG_
		LootScrollBar_FG_BoxCollider2D =  InstaFinderUtils.SetField<  BoxCollider2D >(  CMP_NAME, "LootScrollBar_FG_BoxCollider2D", dic  );
		//	TinyLabel Title_
		Title_TinyLabel =  InstaFinderUtils.SetField<  TinyLabel >(  CMP_NAME, "Title_TinyLabel", dic  );
		//	Transform CmpLootFound_
		CmpLootFound_T =  InstaFinderUtils.SetField<  Transform >(  CMP_NAME, "CmpLootFound_T", dic  );
		//	Transform Bg_
		Bg_T =  InstaFinderUtils.SetField<  Transform >(  CMP_NAME, "Bg_T", dic  );
		//	Transform LootScrollBar_
		LootScrollBar_T =  InstaFinderUtils.SetField<  Transform >(  CMP_NAME, "LootScrollBar_T", dic  );
		//	Transform LootScrollBar_BG_
		LootScrollBar_BG_T =  InstaFinderUtils.SetField<  Transform >(  CMP_NAME, "LootScrollBar_BG_T", dic  );
		//	Transform FiligreeLeft_
		FiligreeLeft_T =  InstaFinderUtils.SetField<  Transform >(  CMP_NAME, "FiligreeLeft_T", dic  );
		//	Transform FiligreeRight_
		FiligreeRight_T =  InstaFinderUtils.SetField<  Transform >(  CMP_NAME, "FiligreeRight_T", dic  );
		//	Transform TitleBg_
		TitleBg_T =  InstaFinderUtils.SetField<  Transform >(  CMP_NAME, "TitleBg_T", dic  );
		//	Transform Title_
		Title_T =  InstaFinderUtils.SetField<  Transform >(  CMP_NAME, "Title_T", dic  );
		//	Transform LootScrollBar_FG_
		LootScrollBar_FG_T =  InstaFinderUtils.SetField<  Transform >(  CMP_NAME, "LootScrollBar_FG_T", dic  );
		//	Transform LootScroll_
		LootScroll_T =  InstaFinderUtils.SetField<  Transform >(  CMP_NAME, "LootScroll_T", dic  );
		//	Transform LootGrid_
		LootGrid_T =  InstaFinderUtils.SetField<  Transform >(  CMP_NAME, "LootGrid_T", dic  );
		//	UIGrid LootGrid_
		LootGrid_UIGrid =  InstaFinderUtils.SetField<  UIGrid >(  CMP_NAME, "LootGrid_UIGrid", dic  );
		//	UILabel Title_
		Title_UILabel =  InstaFinderUtils.SetField<  UILabel >(  CMP_NAME, "Title_UILabel", dic  );
		//	UIPanel LootScrollBar_
		LootScrollBar_UIPanel =  InstaFinderUtils.SetField<  UIPanel >(  CMP_NAME, "LootScrollBar_UIPanel", dic  );
		//	UIPanel LootScroll_
		LootScroll_UIPanel =  InstaFinderUtils.SetField<  UIPanel >(  CMP_NAME, "LootScroll_UIPanel", dic  );
		//	UIScrollBar LootScrollBar_
		LootScrollBar_UIScrollBar =  InstaFinderUtils.SetField<  UIScrollBar >(  CMP_NAME, "LootScrollBar_UIScrollBar", dic  );
		//	UIScrollView LootScroll_
		LootScroll_UIScrollView =  InstaFinderUtils.SetField<  UIScrollView >(  CMP_NAME, "LootScroll_UIScrollView", dic  );
		//	UISprite Bg_
		Bg_UISprite =  InstaFinderUtils.SetField<  UISprite >(  CMP_NAME, "Bg_UISprite", dic  );
		//	UISprite LootScrollBar_BG_
		LootScrollBar_BG_UISprite =  InstaFinderUtils.SetField<  UISprite >(  CMP_NAME, "LootScrollBar_BG_UISprite", dic  );
		//	UISprite FiligreeLeft_
		FiligreeLeft_UISprite =  InstaFinderUtils.SetField<  UISprite >(  CMP_NAME, "FiligreeLeft_UISprite", dic  );
		//	UISprite FiligreeRight_
		FiligreeRight_UISprite =  InstaFinderUtils.SetField<  UISprite >(  CMP_NAME, "FiligreeRight_UISprite", dic  );
		//	UISprite TitleBg_
		TitleBg_UISprite =  InstaFinderUtils.SetField<  UISprite >(  CMP_NAME, "TitleBg_UISprite", dic  );
		//	UISprite LootScrollBar_FG_
		LootScrollBar_FG_UISprite =  InstaFinderUtils.SetField<  UISprite >(  CMP_NAME, "LootScrollBar_FG_UISprite", dic  );
	}
	/// <summary>
	/// This field holds the caller's list object itself, not a copy, so later changes to that list
	/// are visible here.
	/// </summary>
	private List<ILootDrop> _lootItems;
	private List<CmpLootItem> _cmpLootItems = new List<CmpLootItem>();
	/// <summary>
	/// Spawn only resolves component references; no content or layout is applied until SetContent
	/// runs.
	/// </summary>
	public static CmpLootFound Spawn( Transform parent ){
		CmpLootFound cmp = UIComponents.ObjFromPrefab<CmpLootFound>(ref prefab, CMP_NAME, parent);
		if(!cmp.instafound) {
			cmp.Instafind();
		}
		return cmp;
	}
	/// <summary>
	/// Destroy returns the instance to ObjectPooling after the base teardown, which is why Spawn
	/// checks instafound.
	/// </summary>
	public override void Destroy(){
		base.Destroy();
		ObjectPooling.Despawn(this, CMP_NAME);
	}

	/// <summary>
	/// lootItems must not be null, because Count is read before anything else.
	/// </summary>
	public void SetContent (List<ILootDrop> lootItems)
	{
		_lootItems = lootItems;
		// Every entry gets the same scrollable flag: a list of 3 or more entries sets it for all
		// of them, and a list of 2 clears it.
		bool scrollable = lootItems.Count >= 3;
		// Entries from the previous call are cleaned up before new ones are spawned, so entries
		// don't pile up across calls.
		UIComponents.CleanupTinyCmpList(_cmpLootItems);
		for (int i = 0; i < _lootItems.Count; i++)
		{
			ILootDrop loots = _lootItems[i];
			CmpLootItem item = CmpLootItem.Spawn(LootGrid_T);
			// Each entry also receives its position in the list as an index.
			item.SetContent(loots, i, scrollable);
			_cmpLootItems.Add(item);
		}
		// The grid must be laid out before ResetPosition and RestrictWithinBounds, because the
		// scroll view measures the repositioned entries.
		LootGrid_UIGrid.Reposition();
		LootScroll_UIScrollView.ResetPosition();
		LootScroll_UIScrollView.RestrictWithinBounds(true);
	}
}

}
