/*
 * Generated half of CmpChestReward that caches the icon sprite, the amount label and the root
 * widget of the chest-reward prefab. Each field is filled by looking up its own name in a
 * string-keyed component map built by InstaFinderUtils.DicAll, and SetContent later uses these
 * fields.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace CALNEVEL
{
	public partial class CmpChestReward : TinyCmp
	{
		private const string CMP_NAME = "CmpChestReward";
		private static GameObject prefab;
		
		// -- Fields -- // 
		[NonSerialized]public bool instafound;
		[NonSerialized]public TinyLabel Amount_TinyLabel;
		[NonSerialized]public Transform CmpChestReward_T;
		[NonSerialized]public Transform Icon_T;
		[NonSerialized]public Transform Amount_T;
		[NonSerialized]public UILabel Amount_UILabel;
		[NonSerialized]public UISprite Icon_UISprite;
		[NonSerialized]public UIWidget CmpChestReward_UIWidget;
		
		// -- Methods -- // 
		
		/// <summary>
		/// Insta-find objects so they are accessible via code.
		/// </summary>
		private void Instafind()
		{
			Dictionary<string, Component> cmps;
			InstaFinderUtils.DicAll(gameObject, out cmps);
			// Set before the lookups, so Spawn skips Instafind on every later reuse of this
			// instance.
			instafound = true;
			Amount_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "Amount_TinyLabel", cmps);
			CmpChestReward_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CmpChestReward_T", cmps);
			Icon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Icon_T", cmps);
			Amount_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Amount_T", cmps);
			Amount_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "Amount_UILabel", cmps);
			Icon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Icon_UISprite", cmps);
			CmpChestReward_UIWidget = InstaFinderUtils.SetField<UIWidget>(CMP_NAME, "CmpChestReward_UIWidget", cmps);
		}
	}
}
