/*
 * Drives the attributes sub-screen: Awake looks up the named child components once, Init builds
 * one row per displayed attribute and one entry per perk on the current class's equipped gear, and
 * Tick and the transition coroutines handle closing and animating the panel. Attribute rows are
 * created on the first Init only and then kept, while perk entries are spawned again on every
 * Init, sorted by rarity then name, and laid out by their grid. Awake must run before Init,
 * because Init uses the grid transforms and grids that Awake assigns. LocalizationChanged forwards
 * a language change to each kept attribute row.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Collections;

namespace CALNEVEL
{
  public class SubScreenAttributes : UIBase
  {
    /// <summary>
    /// The component references below are not serialized; Awake assigns each one from a name lookup
    /// over this object's hierarchy.
    /// </summary>
    [System.NonSerialized] public UnityEngine.BoxCollider2D BGDim_BoxCollider2D;
    [System.NonSerialized] public UnityEngine.BoxCollider2D GearPerkGrid_BoxCollider2D;
    [System.NonSerialized] public UnityEngine.BoxCollider2D Close_BoxCollider2D;
    /// <summary>
    /// Same type as this class, taken from the lookup like the other fields.
    /// </summary>
    [System.NonSerialized] public global::CALNEVEL.SubScreenAttributes SubScreenAttributes_SubScreenAttributes;
    [System.NonSerialized] public CALNEVEL.TinyButton Close_TinyButton;
    [System.NonSerialized] public CALNEVEL.TinyLabel AttributesTitle_TinyLabel;
    [System.NonSerialized] public CALNEVEL.TinyLabel GearPerkTitle_TinyLabel;
    [System.NonSerialized] public CALNEVEL.TinyLabel Close_LBL_TinyLabel;
    [System.NonSerialized] public UnityEngine.Transform SubScreenAttributes_T;
    [System.NonSerialized] public UnityEngine.Transform BGDim_T;
    [System.NonSerialized] public UnityEngine.Transform Main_T;
    [System.NonSerialized] public UnityEngine.Transform MiniDescGrid_T;
    [System.NonSerialized] public UnityEngine.Transform BG_T;
    [System.NonSerialized] public UnityEngine.Transform GearPerkScrollBar_T;
    [System.NonSerialized] public UnityEngine.Transform ScrollBarBG_T;
    [System.NonSerialized] public UnityEngine.Transform ScrollBarFG_T;
    [System.NonSerialized] public UnityEngine.Transform GearPerkScroll_T;
    [System.NonSerialized] public UnityEngine.Transform GearPerkGrid_T;
    [System.NonSerialized] public UnityEngine.Transform GearScrollBG_T;
    [System.NonSerialized] public UnityEngine.Transform AttributesTitle_T;
    [System.NonSerialized] public UnityEngine.Transform Diamond_2_T;
    [System.NonSerialized] public UnityEngine.Transform Diamond_3_T;
    [System.NonSerialized] public UnityEngine.Transform GearPerkTitle_T;
    [System.NonSerialized] public UnityEngine.Transform Diamond_0_T;
    [System.NonSerialized] public UnityEngine.Transform Diamond_1_T;
    [System.NonSerialized] public UnityEngine.Transform Close_T;
    [System.NonSerialized] public UnityEngine.Transform Close_LBL_T;
    [System.NonSerialized] public UIDragScrollView GearPerkGrid_UIDragScrollView;
    [System.NonSerialized] public UIGrid MiniDescGrid_UIGrid;
    [System.NonSerialized] public UIGrid GearPerkGrid_UIGrid;
    [System.NonSerialized] public UILabel AttributesTitle_UILabel;
    [System.NonSerialized] public UILabel GearPerkTitle_UILabel;
    [System.NonSerialized] public UILabel Close_LBL_UILabel;
    [System.NonSerialized] public UIPanel SubScreenAttributes_UIPanel;
    [System.NonSerialized] public UIPanel GearPerkScrollBar_UIPanel;
    [System.NonSerialized] public UIPanel GearPerkScroll_UIPanel;
    [System.NonSerialized] public UIScrollBar GearPerkScrollBar_UIScrollBar;
    [System.NonSerialized] public UIScrollView GearPerkScroll_UIScrollView;
    [System.NonSerialized] public UISprite BGDim_UISprite;
    [System.NonSerialized] public UISprite BG_UISprite;
    [System.NonSerialized] public UISprite ScrollBarBG_UISprite;
    [System.NonSerialized] public UISprite ScrollBarFG_UISprite;
    [System.NonSerialized] public UISprite GearScrollBG_UISprite;
    [System.NonSerialized] public UISprite Diamond_2_UISprite;
    [System.NonSerialized] public UISprite Diamond_3_UISprite;
    [System.NonSerialized] public UISprite Diamond_0_UISprite;
    [System.NonSerialized] public UISprite Diamond_1_UISprite;
    [System.NonSerialized] public UISprite Close_UISprite;    
    [System.NonSerialized] public UIWidget Main_UIWidget;
    
    
    /// <summary>
    /// Attribute rows, spawned on the first Init and reused afterwards; LocalizationChanged walks
    /// this list.
    /// </summary>
    public List<CmpMiniDesc> attribDescs = new List<CmpMiniDesc>();
    /// <summary>
    /// Perk entries for the equipped gear; Init spawns new entries on each call and replaces this
    /// list with a sorted copy.
    /// </summary>
    public List<CmpGearPerk> gearPerks = new List<CmpGearPerk>();

    /// <summary>
    /// Fills every field from a dictionary keyed by strings such as "Close_TinyButton". The
    /// dictionary indexer throws if a key is missing, and the as-cast gives null if the stored
    /// component has a different type, so renaming a child object or swapping its component breaks
    /// this method.
    /// </summary>
    public void Awake()
    {
      Dictionary<string, UnityEngine.Component> Components;
      InstaFinderUtils.DicAll(gameObject, out Components);
      BGDim_BoxCollider2D = Components["BGDim_BoxCollider2D"] as UnityEngine.BoxCollider2D;
      GearPerkGrid_BoxCollider2D = Components["GearPerkGrid_BoxCollider2D"] as UnityEngine.BoxCollider2D;
      Close_BoxCollider2D = Components["Close_BoxCollider2D"] as UnityEngine.BoxCollider2D;
      SubScreenAttributes_SubScreenAttributes = Components["SubScreenAttributes_SubScreenAttributes"] as global::CALNEVEL.SubScreenAttributes;
      Close_TinyButton = Components["Close_TinyButton"] as CALNEVEL.TinyButton;
      AttributesTitle_TinyLabel = Components["AttributesTitle_TinyLabel"] as CALNEVEL.TinyLabel;
      GearPerkTitle_TinyLabel = Components["GearPerkTitle_TinyLabel"] as CALNEVEL.TinyLabel;
      Close_LBL_TinyLabel = Components["Close_LBL_TinyLabel"] as CALNEVEL.TinyLabel;
      SubScreenAttributes_T = Components["SubScreenAttributes_T"] as UnityEngine.Transform;
      BGDim_T = Components["BGDim_T"] as UnityEngine.Transform;
      Main_T = Components["Main_T"] as UnityEngine.Transform;
      MiniDescGrid_T = Components["MiniDescGrid_T"] as UnityEngine.Transform;
      BG_T = Components["BG_T"] as UnityEngine.Transform;
      GearPerkScrollBar_T = Components["GearPerkScrollBar_T"] as UnityEngine.Transform;
      ScrollBarBG_T = Components["ScrollBarBG_T"] as UnityEngine.Transform;
      ScrollBarFG_T = Components["ScrollBarFG_T"] as UnityEngine.Transform;
      GearPerkScroll_T = Components["GearPerkScroll_T"] as UnityEngine.Transform;
      GearPerkGrid_T = Components["GearPerkGrid_T"] as UnityEngine.Transform;
      GearScrollBG_T = Components["GearScrollBG_T"] as UnityEngine.Transform;
      AttributesTitle_T = Components["AttributesTitle_T"] as UnityEngine.Transform;
      Diamond_2_T = Components["Diamond_2_T"] as UnityEngine.Transform;
      Diamond_3_T = Components["Diamond_3_T"] as UnityEngine.Transform;
      GearPerkTitle_T = Components["GearPerkTitle_T"] as UnityEngine.Transform;
      Diamond_0_T = Components["Diamond_0_T"] as UnityEngine.Transform;
      Diamond_1_T = Components["Diamond_1_T"] as UnityEngine.Transform;
      Close_T = Components["Close_T"] as UnityEngine.Transform;
      Close_LBL_T = Components["Close_LBL_T"] as UnityEngine.Transform;
      GearPerkGrid_UIDragScrollView = Components["GearPerkGrid_UIDragScrollView"] as UIDragScrollView;
      MiniDescGrid_UIGrid = Components["MiniDescGrid_UIGrid"] as UIGrid;
      GearPerkGrid_UIGrid = Components["GearPerkGrid_UIGrid"] as UIGrid;
      AttributesTitle_UILabel = Components["AttributesTitle_UILabel"] as UILabel;
      GearPerkTitle_UILabel = Components["GearPerkTitle_UILabel"] as UILabel;
      Close_LBL_UILabel = Components["Close_LBL_UILabel"] as UILabel;
      SubScreenAttributes_UIPanel = Components["SubScreenAttributes_UIPanel"] as UIPanel;
      GearPerkScrollBar_UIPanel = Components["GearPerkScrollBar_UIPanel"] as UIPanel;
      GearPerkScroll_UIPanel = Components["GearPerkScroll_UIPanel"] as UIPanel;
      GearPerkScrollBar_UIScrollBar = Components["GearPerkScrollBar_UIScrollBar"] as UIScrollBar;
      GearPerkScroll_UIScrollView = Components["GearPerkScroll_UIScrollView"] as UIScrollView;
      BGDim_UISprite = Components["BGDim_UISprite"] as UISprite;
      BG_UISprite = Components["BG_UISprite"] as UISprite;
      ScrollBarBG_UISprite = Components["ScrollBarBG_UISprite"] as UISprite;
      ScrollBarFG_UISprite = Components["ScrollBarFG_UISprite"] as UISprite;
      GearScrollBG_UISprite = Components["GearScrollBG_UISprite"] as UISprite;
      Diamond_2_UISprite = Components["Diamond_2_UISprite"] as UISprite;
      Diamond_3_UISprite = Components["Diamond_3_UISprite"] as UISprite;
      Diamond_0_UISprite = Components["Diamond_0_UISprite"] as UISprite;
      Diamond_1_UISprite = Components["Diamond_1_UISprite"] as UISprite;
      Close_UISprite = Components["Close_UISprite"] as UISprite;
      Main_UIWidget = Components["Main_UIWidget"] as UIWidget;
      // Clicking the close button runs the same Close that Escape triggers in Tick, and both
      // transitions use the top-center position.
      Close_TinyButton.clickCallback = Close;
      transInPos = UIPosition.TopCenter;
      transOutPos = UIPosition.TopCenter;
    }

    /// <summary>
    /// Passes the new language to the base class and then to each attribute row; perk entries are
    /// not visited here.
    /// </summary>
    public override void LocalizationChanged(LocalizedLanguage newLanguage)
    {
      base.LocalizationChanged(newLanguage);
      for (int i = 0; i < attribDescs.Count; i++)
      {
        CmpMiniDesc desc = attribDescs[i];
        desc.LocalizationChanged(newLanguage);
      }
    }

    public override void Init()
    {
      // Rows are spawned only while the list is empty, so later Init calls keep the existing rows
      // and only reposition them.
      if (attribDescs.Count == 0)
      {
        for (int i = 0; i < Game.displayAttribs.Length; i++)
        {
          DisplayAttrib displayAttrib = Game.displayAttribs[i];
          CmpMiniDesc desc = CmpMiniDesc.Spawn(MiniDescGrid_T);
          string attribString = displayAttrib.ToString();
          // Row backgrounds alternate by index parity: rows 0, 2 and 4 get the light grey, rows 1,
          // 3 and 5 the dark grey, and the index itself is also passed to the row.
          desc.SetProperties(attribString, i, (i & 1) == 0 ? Colors.lightGreyHalfA : Colors.darkGreyHalfA);
          attribDescs.Add(desc);
        }
      }
      MiniDescGrid_UIGrid.Reposition();

      // Called on the perk list from the previous Init before this call spawns fresh entries into
      // it.
      UIComponents.CleanupTinyCmpList(gearPerks);
      List<GearInstance> equip = PlayerManager.CurrentClassInst.GetEquippedGear();
      for (int i = 0; i < equip.Count; i++)
      {
        GearInstance gearInst = equip[i];
        // Each gear instance has three perk slots; a slot holding -1 is skipped, and the slot
        // position p (0 to 2) is passed on. For example, gear with perks 5, -1 and 9 yields two
        // entries, for slots 0 and 2.
        int[] gearPerkDefIds = { gearInst.perk1DefId, gearInst.perk2DefId, gearInst.perk3DefId };
        for (int p = 0; p < gearPerkDefIds.Length; p++)
        {
          int perkId = gearPerkDefIds[p];
          if (perkId == -1)
            continue;
          CmpGearPerk perk = CmpGearPerk.Spawn(GearPerkGrid_T);
          perk.SetContent(DefManager.GetGearPerkDef(perkId), gearInst, p, false);
          gearPerks.Add(perk);
        }
      }
      // Sorts by rarity and breaks ties by name; OrderBy is stable, so entries equal in both keys
      // keep their spawn order. ToList builds a new list that replaces the field.
      gearPerks = gearPerks.OrderBy(x => x.gearPerkDef.rarity)
                          .ThenBy(x => x.gearPerkDef.Name).ToList();
      // Reorders the child transforms to match the sorted list, so the hierarchy order follows
      // rarity and name when the grid repositions.
      for (int i = 0; i < gearPerks.Count; i++)
      {
        gearPerks[i].transform.SetSiblingIndex(i);
      }
      // The cell height is set before Reposition so the layout uses 30 units per row.
      GearPerkGrid_UIGrid.cellHeight = 30;
      GearPerkGrid_UIGrid.Reposition();
      // The base Init runs only after both grids are filled and positioned.
      base.Init();
    }
    
    public override void Tick(float dt)
    {
      base.Tick(dt);
      // Escape closes the screen only while it has focus.
      if (hasFocus && Input.GetKeyDown(KeyCode.Escape))
      {
        Close();
      }
    }

    /// <summary>
    /// The dim fade is started without waiting, so it runs alongside the slide of Main_T; the
    /// transition ends when the slide ends.
    /// </summary>
    override public IEnumerator TransInCR()
    {
      StartCoroutine(FadeInDimCR(BGDim_UISprite, 0f));      
      yield return StartCoroutine(MoveInCR(Main_T));
    }

    /// <summary>
    /// Mirrors TransInCR, fading the dim out during the slide and finishing when the slide does.
    /// </summary>
    override public IEnumerator TransOutCR()
    {
      StartCoroutine(FadeOutDimCR(BGDim_UISprite, 0f));
      yield return StartCoroutine(MoveOutCR(Main_T));
    }
  }
}
