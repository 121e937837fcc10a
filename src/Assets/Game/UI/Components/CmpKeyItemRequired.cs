/*
 * Shows a lock overlay on a button when the player lacks a key item or level, and otherwise hides
 * it and lets the button run its normal action. Spawn builds the component from the shared prefab
 * and resolves its child widgets once. SetContent or SetLevelContent then decides which callback
 * the caller's button gets and whether the overlay is visible. Both fill methods size the slot
 * sprite to the caller's background widget so the overlay covers it.
 */
using System.Collections.Generic;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL
{
	public class CmpKeyItemRequired : TinyCmp
	{
		/// <summary>
		/// _def is filled only on the missing-item path, while _inst receives the player's instance
		/// when the item is owned.
		/// </summary>
		KeyItemDef _def;
		KeyItemInst _inst;

		const string CMP_NAME = "CmpKeyItemRequired";
		static GameObject prefab;

		[System.NonSerialized] public bool instafound;
		[System.NonSerialized] public TinyLabel RequiredLabel_TinyLabel;
		[System.NonSerialized] public Transform CmpKeyItemRequired_T;
		[System.NonSerialized] public Transform SlotSprite_T;
		[System.NonSerialized] public Transform KeyItemSprite_T;
		[System.NonSerialized] public Transform RequiredLabel_T;
		[System.NonSerialized] public UILabel RequiredLabel_UILabel;
		[System.NonSerialized] public UISprite SlotSprite_UISprite;
		[System.NonSerialized] public UISprite KeyItemSprite_UISprite;

		/// <summary>
		/// Copies each named child component from the dictionary built by DicAll into its field.
		/// Setting instafound lets later Spawn calls that return this same instance skip the
		/// lookup.
		/// </summary>
		void Instafind()
		{
			var components = new Dictionary<string, Component>();
			InstaFinderUtils.DicAll(gameObject, out components);
			instafound = true;
			RequiredLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>(CMP_NAME, "RequiredLabel_TinyLabel", components);
			CmpKeyItemRequired_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CmpKeyItemRequired_T", components);
			SlotSprite_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "SlotSprite_T", components);
			KeyItemSprite_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "KeyItemSprite_T", components);
			RequiredLabel_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "RequiredLabel_T", components);
			RequiredLabel_UILabel = InstaFinderUtils.SetField<UILabel>(CMP_NAME, "RequiredLabel_UILabel", components);
			SlotSprite_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "SlotSprite_UISprite", components);
			KeyItemSprite_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "KeyItemSprite_UISprite", components);
		}

		public static CmpKeyItemRequired Spawn(Transform parent)
		{
			var cmp = UIComponents.ObjFromPrefab<CmpKeyItemRequired>(ref prefab, CMP_NAME, parent) as CmpKeyItemRequired;
			if (!cmp.instafound)
			{
				cmp.Instafind();
			}
			return cmp;
		}

		public void SetContent(
			int keyItemId, 
			TinyButton button, 
			System.Action hasAction, 
			System.Action notHaveAction, 
			UIWidget bgToCopy,
			float keyItemIconYOffset = 0)
		{
			// TryGetValue leaves _inst null when the player has no entry for keyItemId, and that
			// selects the locked branch.
			PlayerManager.keyItems.keyItemDic.TryGetValue(keyItemId, out _inst);
			if (_inst == null)
			{
				_def = DefManager.GetKeyItemDef(keyItemId);
				RequiredLabel_UILabel.text = LocalizationManager.GetText("ui_common_keyItem_required").Replace("{KEYITEM}", _def.Name);
				KeyItemSprite_UISprite.spriteName = _def.Icon;
				button.clickCallback = notHaveAction;

				SlotSprite_UISprite.SetDimensions(bgToCopy.width, bgToCopy.height);
				KeyItemSprite_T.SetLocalY(keyItemIconYOffset);

				transform.SetActive(true);
			}
			else
			{
				transform.SetActive(false);
				button.clickCallback = hasAction;
			}
		}

		public void SetLevelContent(
			int requiredLevel,
			TinyButton button,
			System.Action hasAction,
			System.Action notHaveAction,
			UIWidget bgToCopy,
			float keyItemIconYOffset = 0)
		{
			int playerLevel = PlayerManager.PlayerLevel;
			// Reaching the required level exactly counts as met. With PlayerLevel 5 and
			// requiredLevel 5 the overlay hides and hasAction is used. With level 4 it shows, and
			// the label gets 5 in place of {LEVEL}.
			if (playerLevel < requiredLevel)
			{
				RequiredLabel_UILabel.text = Game.TEXT("ui_common_requireslevel").Replace("{LEVEL}", requiredLevel.ToString());
				// No key item applies here, so the icon sprite is cleared.
				KeyItemSprite_UISprite.spriteName = string.Empty;
				button.clickCallback = notHaveAction;

				SlotSprite_UISprite.SetDimensions(bgToCopy.width, bgToCopy.height);
				KeyItemSprite_T.SetLocalY(keyItemIconYOffset);

				transform.SetActive(true);
			}
			else
			{
				transform.SetActive(false);
				button.clickCallback = hasAction;
			}
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
