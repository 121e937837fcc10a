/*
 * Shows one key item as a list entry with its name, icon, description, a "new" marker and an
 * activate button or on-state marker. Spawn creates or reuses an instance and, once per instance,
 * caches all its child components by name. Populate creates a run of entries in order. SetContent
 * stores the definition and calls Refresh. Refresh reads the player's owned instance for that
 * definition and switches each widget on or off depending on whether the item is owned, toggleable
 * or new. NotNew clears the new flag and asks the game screen to recheck notifications.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CALNEVEL {
public class CmpKeyItem : TinyCmp {
	
	/// <summary>
	/// Position of this entry in the list built by Populate.
	/// </summary>
	public				int				selectionIndex;
	public				KeyItemDef			keyItemDef;
    public				KeyItemInst			keyItemInst;

	const string cmpName = "CmpKeyItem";
	static GameObject prefab;
	/// <summary>
	/// NonSerialized, so Unity's Instantiate does not copy it: a fresh clone starts false and runs
	/// Instafind, while a reused instance keeps true and skips it.
	/// </summary>
	[System.NonSerialized] public bool instafound;

	[System.NonSerialized] public BoxCollider2D		ActivateButton_BoxCollider2D;
	[System.NonSerialized] public BoxCollider2D		bg_BoxCollider2D;
	[System.NonSerialized] public TinyButton		ActivateButton_TinyButton;
	[System.NonSerialized] public TinyButton		bg_TinyButton;
	[System.NonSerialized] public TinyLabel			Title_TinyLabel;
	[System.NonSerialized] public TinyLabel			Desc_TinyLabel;
	[System.NonSerialized] public TinyUIAnim		new_Icon_TinyUIAnim;
	[System.NonSerialized] public Transform			CmpKeyItem_T;
	[System.NonSerialized] public Transform			ActivateButtonOnIcon_T;
	[System.NonSerialized] public Transform			ActivateButton_T;
	[System.NonSerialized] public Transform			bg_T;
	[System.NonSerialized] public Transform			iconFrame_T;
	[System.NonSerialized] public Transform			icon_T;
	[System.NonSerialized] public Transform			shadow_T;
	[System.NonSerialized] public Transform			Title_T;
	[System.NonSerialized] public Transform			Desc_T;
	[System.NonSerialized] public Transform			new_Icon_T;
	[System.NonSerialized] public UIDragScrollView	bg_UIDragScrollView;
	[System.NonSerialized] public UILabel			Title_UILabel;
	[System.NonSerialized] public UILabel			Desc_UILabel;
	[System.NonSerialized] public UISprite			ActivateButtonOnIcon_UISprite;
	[System.NonSerialized] public UISprite			ActivateButton_UISprite;
	[System.NonSerialized] public UISprite			bg_UISprite;
	[System.NonSerialized] public UISprite			iconFrame_UISprite;
	[System.NonSerialized] public UISprite			icon_UISprite;
	[System.NonSerialized] public UISprite			shadow_UISprite;
	[System.NonSerialized] public UISprite			new_Icon_UISprite;

	/// <summary>
	/// Gathers the object's components into a dictionary keyed by name, then fills each field from
	/// the key matching its name, which follows the pattern child name, underscore, component type,
	/// as in "bg_UISprite".
	/// </summary>
	void Instafind() {
		System.Collections.Generic.Dictionary<string, Component> refs;
		InstaFinderUtils.DicAll(gameObject, out refs);
		instafound = true;
		ActivateButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>				(cmpName, "ActivateButton_BoxCollider2D", refs);
		bg_BoxCollider2D             = InstaFinderUtils.SetField<BoxCollider2D>				(cmpName, "bg_BoxCollider2D", refs);
		ActivateButton_TinyButton    = InstaFinderUtils.SetField<TinyButton>					(cmpName, "ActivateButton_TinyButton", refs);
		bg_TinyButton                = InstaFinderUtils.SetField<TinyButton>					(cmpName, "bg_TinyButton", refs);
		Title_TinyLabel              = InstaFinderUtils.SetField<TinyLabel>					(cmpName, "Title_TinyLabel", refs);
		Desc_TinyLabel               = InstaFinderUtils.SetField<TinyLabel>					(cmpName, "Desc_TinyLabel", refs);
		new_Icon_TinyUIAnim          = InstaFinderUtils.SetField<TinyUIAnim>				(cmpName, "new_Icon_TinyUIAnim", refs);
		CmpKeyItem_T                 = InstaFinderUtils.SetField<Transform>					(cmpName, "CmpKeyItem_T", refs);
		ActivateButtonOnIcon_T       = InstaFinderUtils.SetField<Transform>					(cmpName, "ActivateButtonOnIcon_T", refs);
		ActivateButton_T             = InstaFinderUtils.SetField<Transform>					(cmpName, "ActivateButton_T", refs);
		bg_T                         = InstaFinderUtils.SetField<Transform>					(cmpName, "bg_T", refs);
		iconFrame_T                  = InstaFinderUtils.SetField<Transform>					(cmpName, "iconFrame_T", refs);
		icon_T                       = InstaFinderUtils.SetField<Transform>					(cmpName, "icon_T", refs);
		shadow_T                     = InstaFinderUtils.SetField<Transform>					(cmpName, "shadow_T", refs);
		Title_T                      = InstaFinderUtils.SetField<Transform>					(cmpName, "Title_T", refs);
		Desc_T                       = InstaFinderUtils.SetField<Transform>					(cmpName, "Desc_T", refs);
		new_Icon_T                   = InstaFinderUtils.SetField<Transform>					(cmpName, "new_Icon_T", refs);
		bg_UIDragScrollView          = InstaFinderUtils.SetField<UIDragScrollView>			(cmpName, "bg_UIDragScrollView", refs);
		Title_UILabel                = InstaFinderUtils.SetField<UILabel>					(cmpName, "Title_UILabel", refs);
		Desc_UILabel                 = InstaFinderUtils.SetField<UILabel>					(cmpName, "Desc_UILabel", refs);
		ActivateButtonOnIcon_UISprite= InstaFinderUtils.SetField<UISprite>					(cmpName, "ActivateButtonOnIcon_UISprite", refs);
		ActivateButton_UISprite      = InstaFinderUtils.SetField<UISprite>					(cmpName, "ActivateButton_UISprite", refs);
		bg_UISprite                  = InstaFinderUtils.SetField<UISprite>					(cmpName, "bg_UISprite", refs);
		iconFrame_UISprite           = InstaFinderUtils.SetField<UISprite>					(cmpName, "iconFrame_UISprite", refs);
		icon_UISprite                = InstaFinderUtils.SetField<UISprite>					(cmpName, "icon_UISprite", refs);
		shadow_UISprite              = InstaFinderUtils.SetField<UISprite>					(cmpName, "shadow_UISprite", refs);
		new_Icon_UISprite            = InstaFinderUtils.SetField<UISprite>					(cmpName, "new_Icon_UISprite", refs);
	}

	public static CmpKeyItem Spawn(Transform parent) {
        var cmp = UIComponents.ObjFromPrefab<CmpKeyItem>(ref prefab, cmpName, parent) as CmpKeyItem;
		if (!cmp.instafound) {
			cmp.Instafind();
		}
        return cmp;
    }

    public override void Destroy() {
        base.Destroy();
        ObjectPooling.Despawn(this, cmpName);
    }
	
	/// <summary>
	/// Appends to the list without clearing it, so calling it twice leaves both runs in the list. A
	/// count of zero or less adds nothing.
	/// </summary>
	public static void Populate(List<CmpKeyItem> list, Transform parent, int count) {
		for (int i = 0; i < count;i++) {
            CmpKeyItem c = Spawn(parent);
			c.selectionIndex = i;
			
			// Keeps the order in the hierarchy the same as the index, so entry i sits at sibling
			// position i.
			c.transform.SetSiblingIndex(i);
			
			list.Add(c);
		}
	}

    public void SetContent(KeyItemDef keyItemDef) {
        this.keyItemDef = keyItemDef;
        Refresh();
    }
	
	/// <summary>
	/// keyItemInst can be null for an unowned item. In that case only the icon is hidden before the
	/// notification recheck.
	/// </summary>
	public void NotNew() {
		if (keyItemInst != null) {
			keyItemInst.isNew = false;
		}
		
		new_Icon_T.transform.gameObject.SetActive(false);
		
		ScreenGame.instance.CheckForNewNotifications();
	}
	
	public void Refresh() {
		
		// A null result means the player does not own this item. Every branch below depends on
		// that.
		keyItemInst = PlayerManager.keyItems.GetInst(keyItemDef.id);
		var invalidItem = keyItemInst == null;
		
		// Activated first, so a reused entry hidden earlier comes back. An unowned item then stays
		// visible only if its definition sets showIfUnowned.
		gameObject.SetActive(true);
		if (invalidItem) {
			gameObject.SetActive(keyItemDef.showIfUnowned);
		}
		
        Title_UILabel.text = keyItemDef.Name;
		icon_UISprite.atlas         = Game.Def.miscAtlas;
		icon_UISprite.spriteName    = invalidItem ? string.Empty : keyItemDef.Icon;
		
		// Shown only for an owned item that can be toggled or whose id is 0.
		ActivateButton_T.SetActive(!invalidItem && (keyItemDef.canToggle || keyItemDef.id == 0));
		// Hidden first, so a reused entry never keeps an earlier on-state. It is shown again below
		// only for an owned toggleable item with status 1.
		ActivateButtonOnIcon_T.gameObject.SetActive(false);
		
		if (!invalidItem && keyItemDef.canToggle) {
			var isOn = keyItemInst.status == 1;
			ActivateButtonOnIcon_T.gameObject.SetActive(isOn);
		}

		var descTxt     = invalidItem ? LocalizationManager.GetText("keyitem_notfound") : keyItemDef.Desc;
		// The placeholder is replaced in both the owned text and the not-found text. For example,
		// a description "Heals {VALUE} HP" with value 5 becomes "Heals 5 HP".
		Desc_UILabel    .text = descTxt.Replace("{VALUE}", keyItemDef.value.ToString());

		new_Icon_UISprite.gameObject.SetActive(keyItemInst != null && keyItemInst.isNew);
    }
}
}
