/*
 * Places one animated decoration sprite from a MerchantDecoration record, setting its position, a
 * clip, its alpha and its pixel size.
 */
using System.Collections.Generic;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL
{
	public class CmpMerchantDecor : TinyCmp
	{
		const string CMP_NAME = "CmpMerchantDecor";
		static GameObject prefab;

		[System.NonSerialized] public bool instafound;
		[System.NonSerialized] public Transform CmpMerchantDecor_T;
		[System.NonSerialized] public Transform Sprite_T;
		[System.NonSerialized] public UISprite Sprite_UISprite;
		[System.NonSerialized] public UITinyAnimator Sprite_UITinyAnimator;

		void Instafind()
		{
			var components = new Dictionary<string, Component>();
			InstaFinderUtils.DicAll(gameObject, out components);
			instafound = true;
			CmpMerchantDecor_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CmpMerchantDecor_T", components);
			Sprite_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "Sprite_T", components);
			Sprite_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "Sprite_UISprite", components);
			Sprite_UITinyAnimator = InstaFinderUtils.SetField<UITinyAnimator>(CMP_NAME, "Sprite_UITinyAnimator", components);
		}

		public static CmpMerchantDecor Spawn(Transform parent)
		{
			var cmp = UIComponents.ObjFromPrefab<CmpMerchantDecor>(ref prefab, CMP_NAME, parent) as CmpMerchantDecor;
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}
			return cmp;
		}

		public void SetContent(MerchantDecoration decor)
		{
			// Only x and y come from the record, and z is forced to 0 in local space.
			this.CmpMerchantDecor_T.localPosition = new Vector3(decor.position.x, decor.position.y, 0);
			// One clip is picked from decor.clips with RandElement and started right away.
			Sprite_UITinyAnimator.clip = decor.clips.RandElement();
			Sprite_UITinyAnimator.Play();
			Sprite_UISprite.alpha = decor.alpha;
			// MakePixelPerfect runs after the clip and alpha are set.
			Sprite_UISprite.MakePixelPerfect();
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
