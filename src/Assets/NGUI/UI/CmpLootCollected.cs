/*
 * Shows collected loot as a scrollable column of CmpMiniLoot rows under a title. SetContent merges
 * duplicate drops, sorts them with Game.SortLoot, places one row per result and sizes the
 * container. TransInCR then animates the background in and pops the rows one by one, optionally
 * keeping the newest row centered. lootItemComponents is the shared state: SetContent rebuilds it,
 * and TransInCR, GetVisualIndexForLoot and cleanup read it, so SetContent must run before the
 * transition.
 */
using UnityEngine;
using System.Collections;
using System;
using Random = UnityEngine.Random;
using System.Collections.Generic;
using CALNEVEL.Utils;

namespace CALNEVEL
{
public class CmpLootCollected: TinyCmp{
	// public
	[NonSerialized]
	public bool instafound;
	[NonSerialized]
	public BoxCollider2D LootContainer_BoxCollider2D;
	[NonSerialized]
	public TinyCenterOnChild LootScroll_TinyCenterOnChild;
	[NonSerialized]
	public TinyCenterOnChild LootContainer_TinyCenterOnChild;
	[NonSerialized]
	public TinyLabel LootCollectedTitle_TinyLabel;
	[NonSerialized]
	public Transform CmpLootCollected_T;
	[NonSerialized]
	public Transform LootCollectedTitle_T;
	[NonSerialized]
	public Transform LootScrollBG_T;
	[NonSerialized]
	public Transform LootScroll_T;
	[NonSerialized]
	public Transform LootContainer_T;
	[NonSerialized]
	public Transform LootScrollBar_T;
	[NonSerialized]
	public Transform ScrollBarBG_T;
	[NonSerialized]
	public Transform ScrollBarFG_T;
	[NonSerialized]
	public UIDragScrollView LootContainer_UIDragScrollView;
	[NonSerialized]
	public UILabel LootCollectedTitle_UILabel;
	[NonSerialized]
	public UIPanel LootScroll_UIPanel;
	[NonSerialized]
	public UIPanel LootScrollBar_UIPanel;
	[NonSerialized]
	public UIScrollBar LootScrollBar_UIScrollBar;
	[NonSerialized]
	public UIScrollView LootScroll_UIScrollView;
	[NonSerialized]
	public UISprite LootScrollBG_UISprite;
	[NonSerialized]
	public UISprite ScrollBarBG_UISprite;
	[NonSerialized]
	public UISprite ScrollBarFG_UISprite;
	[NonSerialized]
	public UIWidget LootContainer_UIWidget;
	private const string CMP_NAME = "CmpLootCollected";

	// Other
	private static GameObject prefab;
	public List<CmpMiniLoot> lootItemComponents = new List<CmpMiniLoot>();
	/// <summary>
	/// Unlike SetField, the dictionary indexer throws KeyNotFoundException when a key is missing,
	/// and 'as' leaves the field null if the component has another type.
	/// </summary>
	private void Instafind(){
		System.Collections.Generic.Dictionary<string, Component> dic;
		InstaFinderUtils.DicAll(gameObject, out dic);
		instafound = true;
		LootContainer_BoxCollider2D = dic[ "LootContainer_BoxCollider2D" ] as BoxCollider2D;
		LootScroll_TinyCenterOnChild = dic[ "LootScroll_TinyCenterOnChild" ] as TinyCenterOnChild;
		LootContainer_TinyCenterOnChild = dic[ "LootContainer_TinyCenterOnChild" ] as TinyCenterOnChild;
		LootCollectedTitle_TinyLabel = dic[ "LootCollectedTitle_TinyLabel" ] as TinyLabel;
		CmpLootCollected_T = dic[ "CmpLootCollected_T" ] as Transform;
		LootCollectedTitle_T = dic[ "LootCollectedTitle_T" ] as Transform;
		LootScrollBG_T = dic[ "LootScrollBG_T" ] as Transform;
		LootScroll_T = dic[ "LootScroll_T" ] as Transform;
		LootContainer_T = dic[ "LootContainer_T" ] as Transform;
		LootScrollBar_T = dic[ "LootScrollBar_T" ] as Transform;
		ScrollBarBG_T = dic[ "ScrollBarBG_T" ] as Transform;
		ScrollBarFG_T = dic[ "ScrollBarFG_T" ] as Transform;
		LootContainer_UIDragScrollView = dic[ "LootContainer_UIDragScrollView" ] as UIDragScrollView;
		LootCollectedTitle_UILabel = dic[ "LootCollectedTitle_UILabel" ] as UILabel;
		LootScroll_UIPanel = dic[ "LootScroll_UIPanel" ] as UIPanel;
		LootScrollBar_UIPanel = dic[ "LootScrollBar_UIPanel" ] as UIPanel;
		LootScrollBar_UIScrollBar = dic[ "LootScrollBar_UIScrollBar" ] as UIScrollBar;
		LootScroll_UIScrollView = dic[ "LootScroll_UIScrollView" ] as UIScrollView;
		LootScrollBG_UISprite = dic[ "LootScrollBG_UISprite" ] as UISprite;
		ScrollBarBG_UISprite = dic[ "ScrollBarBG_UISprite" ] as UISprite;
		ScrollBarFG_UISprite = dic[ "ScrollBarFG_UISprite" ] as UISprite;
		LootContainer_UIWidget = dic[ "LootContainer_UIWidget" ] as UIWidget;
	}
	public static CmpLootCollected Spawn( Transform parent ){
		CmpLootCollected cmp = UIComponents.ObjFromPrefab<CmpLootCollected>(ref prefab, CMP_NAME, parent);
		if(!cmp.instafound) {
			cmp.Instafind();
		}

		// Initialize runs on every spawn, so a reused instance gets its sort order and centering
		// state reset.
		cmp.Initialize();
		return cmp;
	}

	void Initialize()
	{
		SetSortOrder(1);
		// Centering stays off except during TransInCR, so it doesn't move the scroll view at other
		// times.
		LootScroll_TinyCenterOnChild.enabled = false;
	}

	/// <summary>
	/// Rows from a previous call are removed first. For each key, the first ItemInst or
	/// CurrencyLoot seen is the object that is kept, and its count or amount is raised in place.
	/// This changes the caller's object, and later duplicates are not shown.
	/// </summary>
	public void SetContent(List<ILootDrop> loot, System.Action<CmpMiniLoot> clickCallback = null )
	{
		CleanupLootComponents();

		List<ILootDrop> totalLoot = new List<ILootDrop>();
		Dictionary<int, ItemInst> consolideItems = new Dictionary<int, ItemInst>();
		Dictionary<int, CurrencyLoot> consolidateCurrency = new Dictionary<int, CurrencyLoot>();
		// All XpLoot entries collapse into this new object, which is shown only if the total is
		// above zero.
		XpLoot totalXp = new XpLoot{amount = 0};

		for (int i = 0; i < loot.Count; ++i)
		{
			ILootDrop loots = loot[i];
			loots.Initialize();

			// consolidate multiple item insts into a single one, up to its max quantity
			if (loots is ItemInst)
			{
				ItemInst ii = loots as ItemInst;
				if (!(consolideItems.ContainsKey(ii.itemDefId)))
				{
					consolideItems.Add(ii.itemDefId, ii);
				}
				else
				{
					ItemInst combineIteminst = consolideItems[ii.itemDefId];
					// Item stacks are capped by their definition: counts of 5 and 8 with a
					// maxQuantity of 10 give 10, and the excess is dropped. Currency and xp have
					// no cap.
					combineIteminst.count = Mathf.Min(combineIteminst.count + ii.count, combineIteminst.Def.maxQuantity);
				}
			}
			// consolidate currency
			else if (loots is CurrencyLoot)
			{
				CurrencyLoot currencyloot = loots as CurrencyLoot;
				if (!(consolidateCurrency.ContainsKey((int)currencyloot.type)))
				{
					consolidateCurrency.Add((int)currencyloot.type, currencyloot);
				}
				else
				{
					CurrencyLoot combinedCurencyLoot = consolidateCurrency[(int)currencyloot.type];
					combinedCurencyLoot.amount += currencyloot.amount;
				}
			}
			// consolidate xp
			else if (loots is XpLoot)
			{
				XpLoot xp = loots as XpLoot;
				totalXp.amount += xp.amount;
			}
			// otherwise, just add it to the final list
			else
			{
				totalLoot.Add(loots);
			}
		}

		// once consolidated, populate the final list
		foreach (var lootitem in consolideItems.Values)
		{
			totalLoot.Add(lootitem);
		}
		foreach (var lootcurrency in consolidateCurrency.Values)
		{
			totalLoot.Add(lootcurrency);
		}
		if (totalXp.amount > 0)
		{
			totalLoot.Add(totalXp);
		}

		// sort the loot before we add it
		totalLoot.Sort(Game.SortLoot);

		int ITEM_HEIGHT = 17;

		lootItemComponents = new List<CmpMiniLoot>();

		for(int i = 0; i < totalLoot.Count; i++)
		{
			ILootDrop lootItem = totalLoot[i];
			CmpMiniLoot itemComponent = CmpMiniLoot.Spawn(LootContainer_T);
			itemComponent.SetContent(lootItem, i, clickCallback);

			// Rows are centered in 17-unit slots running down from the top, and 17/2 truncates to
			// 8: row 0 sits at -8, and row 2 at -(34 + 8) = -42.
			int yOffset = -( (i * ITEM_HEIGHT) + (ITEM_HEIGHT/2) );
			itemComponent.transform.SetLocalY(yOffset);
			lootItemComponents.Add(itemComponent);
		}

		int calculatedHeight = lootItemComponents.Count * ITEM_HEIGHT;
		int minHeight = 3 * ITEM_HEIGHT;
		// The container is never shorter than three rows: 2 rows give max(51, 34) = 51, and 5 rows
		// give 85. The scroll view is reset and restricted afterwards so it uses the new height.
		int maxHeight = Mathf.Max(minHeight, calculatedHeight);
		LootContainer_UIWidget.SetDimensions(LootContainer_UIWidget.width, maxHeight);
		LootScroll_UIScrollView.ResetPosition();
		LootScroll_UIScrollView.RestrictWithinBounds(true);
	}

	public void SetSortOrder(int sortOrder)
	{
		// The scrollbar panel draws one order above the scroll list.
		LootScrollBar_UIPanel.sortingOrder = sortOrder + 1;
		LootScroll_UIPanel.sortingOrder = sortOrder;
	}

	public IEnumerator TransInCR(bool scrollToBottom)
	{
		LootCollectedTitle_T.gameObject.SetActive(false);
		LootScroll_T.gameObject.SetActive(false);
		LootScrollBar_T.gameObject.SetActive(false);
		LootScrollBG_T.gameObject.SetActive(true);

		// The fade is started but not awaited, so it runs during the 0.35 s resize from 145x100 to
		// 145x115. The content stays hidden until the resize finishes.
		Game.StartCR(Coroutines.Fade(LootScrollBG_UISprite, 0, 1, 0.1f));
		yield return Coroutines.SizeChange(LootScrollBG_UISprite, new Vector2(145, 100), new Vector2(145, 115), 0.35f, Game.Def.curves.hugeOverShoot);

		LootCollectedTitle_T.gameObject.SetActive(true);
		LootScrollBar_T.gameObject.SetActive(true);
		LootScroll_T.gameObject.SetActive(true);
		LootScroll_UIScrollView.ResetPosition();
		LootScroll_UIScrollView.RestrictWithinBounds(true);

		for (int i = 0; i < lootItemComponents.Count; ++i)
		{
			CmpMiniLoot loot = lootItemComponents[i];
			// Every row is hidden before any is popped, so rows appear one at a time in list
			// order, each after the previous PopCR finishes.
			loot.gameObject.SetActive(false);
		}

		LootScroll_TinyCenterOnChild.enabled = true;
		for (int i = 0; i < lootItemComponents.Count; ++i)
		{
			CmpMiniLoot cmp = lootItemComponents[i];
			yield return cmp.PopCR(0.1f);
			if(scrollToBottom)
			{
				// With scrollToBottom set, the view centers on each row as it pops and ends on the
				// last one.
				LootScroll_TinyCenterOnChild.CenterOn(cmp.transform);
			}
		}
		// Clearing the target and disabling centering returns to the state that Initialize sets.
		LootScroll_TinyCenterOnChild.CenterOn(null);
		LootScroll_TinyCenterOnChild.enabled = false;
	}

	/// <summary>
	/// Compares references, so only objects actually shown can match. A duplicate merged into an
	/// earlier ItemInst or CurrencyLoot, or any individual XpLoot, returns -1.
	/// </summary>
	public int GetVisualIndexForLoot(ILootDrop loot)
	{
		for (int i = 0; i < lootItemComponents.Count; ++i)
		{
			if (lootItemComponents[i].loot == loot)
			{
				return i;
			}
		}

		return -1;
	}
	public void CleanupLootComponents()
	{
		if(lootItemComponents != null)
		{
			UIComponents.CleanupTinyCmpList<CmpMiniLoot>(lootItemComponents);
		}
	}
	/// <summary>
	/// Rows are released before the base teardown and before this instance goes back to the pool.
	/// </summary>
	public override void Destroy(){
		CleanupLootComponents();
		base.Destroy();
		ObjectPooling.Despawn(this, CMP_NAME);
	}	
}

}
