/*
 * Shows one loot drop as a small pooled row with name, icon, selection frame and click callback.
 * Spawn takes an object from the prefab pool, runs Instafind once per object to fill the
 * non-serialized component references, then Initialize clears the previous loot and callback.
 * SetContent fills the row and points the button at OnClicked, which forwards the row to the
 * stored callback. PopCR hides the row for a delay, then shows it with a pop and a white-box fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CALNEVEL.Utils;

namespace CALNEVEL
{
	public class CmpMiniLoot : TinyCmp
	{

		#region fields

		public const int HEIGHT = 17;
		private const string CMP_NAME = "CmpMiniLoot";

		private static GameObject prefab;

		#region instafind
		/// <summary>
		/// Set by Instafind and kept while the object sits in the pool, so component lookup happens
		/// once per object.
		/// </summary>
		[System.NonSerialized]
		public bool instafound = false;

		[System.NonSerialized]
		public UnityEngine.BoxCollider2D button_BoxCollider2D;
		[System.NonSerialized]
		public TinyButton button_TinyButton;
		[System.NonSerialized]
		public TinyLabel desc_TinyLabel;
		[System.NonSerialized]
		public Transform CmpMiniLoot_T;
		[System.NonSerialized]
		public Transform Bg_T;
		[System.NonSerialized]
		public Transform icon_T;
		[System.NonSerialized]
		public Transform desc_T;
		[System.NonSerialized]
		public Transform selectionFrame_T;
		[System.NonSerialized]
		public Transform button_T;
		[System.NonSerialized]
		public Transform WhiteBox_T;
		[System.NonSerialized]
		public UIDragScrollView button_UIDragScrollView;
		[System.NonSerialized]
		public UILabel desc_UILabel;
		[System.NonSerialized]
		public UISprite Bg_UISprite;
		[System.NonSerialized]
		public UISprite icon_UISprite;
		[System.NonSerialized]
		public UISprite selectionFrame_UISprite;
		[System.NonSerialized]
		public UISprite button_UISprite;
		[System.NonSerialized]
		public UISprite WhiteBox_UISprite;
		#endregion

		/// <summary>
		/// Holds the index given to SetContent, which is also the row's sibling position.
		/// </summary>
		public int selectionIndex;
		public ILootDrop loot;
		private System.Action<CmpMiniLoot> _clickCallback;

		#endregion

		/// <summary>
		/// DicAll gathers the object's components into a dictionary keyed by string, and each
		/// SetField call passes the field's own name as the key.
		/// </summary>
		private void Instafind()
		{
			Dictionary<string, Component> instaFind;
			InstaFinderUtils.DicAll(gameObject, out instaFind);
			instafound = true;

			button_BoxCollider2D = InstaFinderUtils.SetField<UnityEngine.BoxCollider2D>(CMP_NAME,"button_BoxCollider2D", instaFind);
			button_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME,"button_TinyButton", instaFind);
			desc_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME,"desc_TinyLabel", instaFind);
			CmpMiniLoot_T = InstaFinderUtils.SetField<Transform>(CMP_NAME,"CmpMiniLoot_T", instaFind);
			Bg_T = InstaFinderUtils.SetField<Transform>(CMP_NAME,"Bg_T", instaFind);
			icon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME,"icon_T", instaFind);
			desc_T = InstaFinderUtils.SetField<Transform>(CMP_NAME,"desc_T", instaFind);
			selectionFrame_T = InstaFinderUtils.SetField<Transform>(CMP_NAME,"selectionFrame_T", instaFind);
			button_T = InstaFinderUtils.SetField<Transform>(CMP_NAME,"button_T", instaFind);
			WhiteBox_T = InstaFinderUtils.SetField<Transform>(CMP_NAME,"WhiteBox_T", instaFind);
			button_UIDragScrollView = InstaFinderUtils.SetField<UIDragScrollView>(CMP_NAME,"button_UIDragScrollView", instaFind);
			desc_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME,"desc_UILabel", instaFind);
			Bg_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME,"Bg_UISprite", instaFind);
			icon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME,"icon_UISprite", instaFind);
			selectionFrame_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME,"selectionFrame_UISprite", instaFind);
			button_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME,"button_UISprite", instaFind);
			WhiteBox_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME,"WhiteBox_UISprite", instaFind);
		}

		public static CmpMiniLoot Spawn(Transform parent) {

			var cmp = UIComponents.ObjFromPrefab<CmpMiniLoot>(ref prefab,CMP_NAME,parent) as CmpMiniLoot;

			if (!cmp.instafound)
			{
				cmp.Instafind();
			}

			// Clears loot and callback on every spawn so a reused row cannot report its old loot
			// before SetContent runs.
			cmp.Initialize();
			
			return cmp;
		}


		private void Initialize() {

			_clickCallback = null;
			loot = null;

			SetSelected(false);
		}


		public override void Destroy() {
			base.Destroy();

			ObjectPooling.Despawn(this, CMP_NAME);
		}

		public void SetSelected(bool active) {
			selectionFrame_UISprite.gameObject.SetActive(active);
		}

		public void SetContent(ILootDrop loot, int index, System.Action<CmpMiniLoot> clickCallback) {

			_clickCallback = clickCallback;
			this.loot = loot;
			// The same index sets both the row's order under its parent and selectionIndex.
			transform.SetSiblingIndex(index);
			selectionIndex = index;
			// The button callback is replaced on each call, not added to.
			button_TinyButton.clickCallback = OnClicked;

			desc_UILabel.text = loot.GetLootDropMiniLootName();
			desc_TinyLabel.Color = loot.GetLootDropNameColorType();
			desc_TinyLabel.Stroke = loot.GetLootDropNameStrokeType();
			icon_UISprite.spriteName = loot.GetLootDropIconSpriteName();
			// Run after the sprite name is set so the icon's size matches the new sprite.
			icon_UISprite.MakePixelPerfect();
		}

		private void OnClicked() {
			// Clicks between Initialize and SetContent find no callback and are ignored.
			if (_clickCallback != null) {
				_clickCallback.Invoke(this);
			}
		}

		/// <summary>
		/// Must be run as a coroutine; the row stays hidden for delay seconds before it reappears.
		/// </summary>
		public IEnumerator PopCR(float delay) {

			gameObject.SetActive(false);

			yield return new WaitForSeconds(delay);

			gameObject.SetActive(true);

			var popTime = 0.1f;
			Coroutines.Pop(this.transform,popTime,0.1f);
			
			// The white box fades from 0.5 to 0 over popTime, the same duration as the pop.
			Game.StartCR(Coroutines.Fade(this.WhiteBox_UISprite,0.5f,0f,popTime));


			yield return null;
		}

	}
}
