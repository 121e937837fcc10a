/*
 * Defines a link entry whose label is chosen by the current language, a helper that fills an NGUI
 * grid with one clickable link per entry and measures the result, and the link widget itself.
 * TinyLinks.Init spawns a CmpLink for each TinyLink; CmpLink.Spawn wires its button and shows the
 * localized label, and a click recolors the label as visited and opens the entry's URL.
 */
using UnityEngine;
using System;
using CALNEVEL.Utils;

namespace CALNEVEL {
	[Serializable]
	public class TinyLink
	{
		public string URL;
		public string English;
		public string French;
		public string Italian;
		public string German;
		public string Spanish;
		public string Chinese;
		public string Korean;
		public string Japanese;

		/// <summary>
		/// Maps LocalizationManager.currentLanguage to the matching field; a language with no case
		/// here yields an empty string rather than falling back to English.
		/// </summary>
		public string GetFinalLabel()
		{
			switch(LocalizationManager.currentLanguage)
			{
				case LocalizedLanguage.English : 	return English;
				case LocalizedLanguage.French : 	return French;
				case LocalizedLanguage.Italian : 	return Italian;
				case LocalizedLanguage.German : 	return German;
				case LocalizedLanguage.Spanish : 	return Spanish;
				case LocalizedLanguage.Chinese : 	return Chinese;
				case LocalizedLanguage.Korean : 	return Korean;
				case LocalizedLanguage.Japanese : 	return Japanese;
			}

			return string.Empty;
		}
	}

	public class TinyLinks
	{
		public System.Collections.Generic.List<CmpLink> cmpLinks = new System.Collections.Generic.List<CmpLink>();
		public UIGrid linkGrid;
		public Bounds bounds;

		/// <summary>
		/// Links from a previous call are cleaned up first, so calling Init again replaces the
		/// links rather than appending. A null array leaves the grid empty, but the grid is still
		/// repositioned and measured.
		/// </summary>
		public void Init(UIGrid grid, TinyLink[] tinyLinks)
		{
			UIComponents.CleanupTinyCmpList<CmpLink>(cmpLinks);

			linkGrid = grid;

			if(tinyLinks != null)
			{
				for(int i = 0; i < tinyLinks.Length; i++)
				{
					TinyLink tinyLink = tinyLinks[i];
					CmpLink cmpLink = CmpLink.Spawn(grid.transform, tinyLink);
					cmpLinks.Add(cmpLink);
				}
			}

			linkGrid.Reposition();
			// Bounds are measured only after Reposition, so they reflect where the new links were
			// laid out.
			bounds = NGUIMath.CalculateAbsoluteWidgetBounds(linkGrid.transform);
		}
	}

public class CmpLink: TinyCmp{
	// public
	[NonSerialized]
	public bool instafound;
	[NonSerialized]
	public BoxCollider2D CmpLink_BoxCollider2D;
	[NonSerialized]
	public TinyButton CmpLink_TinyButton;
	[NonSerialized]
	public TinyLabel Address_TinyLabel;
	[NonSerialized]
	public Transform CmpLink_T;
	[NonSerialized]
	public Transform Address_T;
	[NonSerialized]
	public UILabel Address_UILabel;
	[NonSerialized]
	public UISprite CmpLink_UISprite;
	private const string CMP_NAME = "CmpLink";

	// Other
	private static GameObject prefab;
	/// <summary>
	/// Each field is looked up by a key equal to its own name in a dictionary of the object's
	/// components, and instafound records that the lookup has been done for this instance.
	/// </summary>
	private void Instafind(){
		System.Collections.Generic.Dictionary<string, Component> dic;
		InstaFinderUtils.DicAll(gameObject, out dic);
		instafound = true;
		//	BoxCollider2D CmpLink_
		CmpLink_BoxCollider2D =  InstaFinderUtils.SetField<  BoxCollider2D >(  CMP_NAME, "CmpLink_BoxCollider2D", dic  );
		//	TinyButton CmpLink_
		CmpLink_TinyButton =  InstaFinderUtils.SetField<  TinyButton >(  CMP_NAME, "CmpLink_TinyButton", dic  );
		//	TinyLabel Address_
		Address_TinyLabel =  InstaFinderUtils.SetField<  TinyLabel >(  CMP_NAME, "Address_TinyLabel", dic  );
		//	Transform CmpLink_
		CmpLink_T =  InstaFinderUtils.SetField<  Transform >(  CMP_NAME, "CmpLink_T", dic  );
		//	Transform Address_
		Address_T =  InstaFinderUtils.SetField<  Transform >(  CMP_NAME, "Address_T", dic  );
		//	UILabel Address_
		Address_UILabel =  InstaFinderUtils.SetField<  UILabel >(  CMP_NAME, "Address_UILabel", dic  );
		//	UISprite CmpLink_
		CmpLink_UISprite =  InstaFinderUtils.SetField<  UISprite >(  CMP_NAME, "CmpLink_UISprite", dic  );
	}
	
	public TinyLink tinyLink;
	
	/// <summary>
	/// Destroy hands instances to ObjectPooling, so ObjFromPrefab may return a reused one. The
	/// instafound check limits lookup and the click hookup to its first use, while the color, link
	/// and label are set again on every spawn.
	/// </summary>
	public static CmpLink Spawn( Transform parent, TinyLink tinyLink ){
		CmpLink cmp = UIComponents.ObjFromPrefab<CmpLink>(ref prefab, CMP_NAME, parent);
		if(!cmp.instafound) {
			cmp.Instafind();
			cmp.CmpLink_TinyButton.clickCallback = new Action(cmp.ClickedLink);
		}

		cmp.Address_TinyLabel.Color = UILabelColorType.LinkBlueUnVisited;

		cmp.tinyLink = tinyLink;
		cmp.Address_UILabel.text = tinyLink.GetFinalLabel();
		return cmp;
	}

	public void ClickedLink()
	{
		// The label is marked visited before Application.OpenURL hands the address to the
		// platform.
		Address_TinyLabel.Color = UILabelColorType.LinkBlueVisited;
		Application.OpenURL(tinyLink.URL);
	}
	public override void Destroy(){
		base.Destroy();
		ObjectPooling.Despawn(this, CMP_NAME);
	}	

}

}
