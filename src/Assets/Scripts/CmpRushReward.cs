/*
 * Shows one gear reward as a rarity frame and icon that opens a gear details popup when tapped.
 * Spawn creates the component under a parent, resolves its child components once through Instafind
 * and clears gear. SetContent then looks up the GearDef from the reward's id and fills in the
 * sprites and the click handler. Destroy hands the component to ObjectPooling under the same name
 * used to spawn it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace CALNEVEL
{
	public class CmpRushReward : TinyCmp
	{
		const string CMP_NAME = "CmpRushReward";
		static GameObject prefab;
		#region INSTAFIND
		[NonSerialized] public bool instafound;
		[NonSerialized] public BoxCollider2D ItemFrame_BoxCollider2D;
		[NonSerialized] public TinyButton ItemFrame_TinyButton;
		[NonSerialized] public Transform CmpRushReward_T;
		[NonSerialized] public Transform ItemFrame_T;
		[NonSerialized] public Transform ItemIcon_T;
		[NonSerialized] public UISprite ItemFrame_UISprite;
		[NonSerialized] public UISprite ItemIcon_UISprite;
		/// <summary>
		/// Looks up each named child component once and caches it in the matching field. It sets
		/// instafound so that later spawns of the same instance skip the lookup.
		/// </summary>
		private void Instafind()
		{
			Dictionary<string, Component> foundComponents;
			InstaFinderUtils.DicAll(gameObject, out foundComponents);
			instafound = true;
			ItemFrame_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>(CMP_NAME, "ItemFrame_BoxCollider2D", foundComponents);
			ItemFrame_TinyButton = InstaFinderUtils.SetField<TinyButton>(CMP_NAME, "ItemFrame_TinyButton", foundComponents);
			CmpRushReward_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "CmpRushReward_T", foundComponents);
			ItemFrame_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ItemFrame_T", foundComponents);
			ItemIcon_T = InstaFinderUtils.SetField<Transform>(CMP_NAME, "ItemIcon_T", foundComponents);
			ItemFrame_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "ItemFrame_UISprite", foundComponents);
			ItemIcon_UISprite = InstaFinderUtils.SetField<UISprite>(CMP_NAME, "ItemIcon_UISprite", foundComponents);
		}
		#endregion INSTAFIND

		public static CmpRushReward Spawn(Transform parent)
		{
			var cmp = UIComponents.ObjFromPrefab<CmpRushReward>(ref prefab,CMP_NAME, parent) as CmpRushReward;
			// Only an instance that has not yet run Instafind gets the lookup and the gear reset.
			if (!cmp.instafound)
			{
				cmp.Instafind();
				cmp.gear=null;
			}
			return cmp;
		}

		public GearDef gear;
		public void SetContent(RushRewardGear rewardGear)
		{
			gear = DefManager.GetGearDef(rewardGear.gearDefId);
			if(gear!=null)
			{
				ItemFrame_UISprite.spriteName = gear.rarity.GetRarityFrameName();
				ItemIcon_UISprite.spriteName = gear.IconSpriteName;
				ItemFrame_TinyButton.clickCallback = () =>
				{
					// PlayerManager.PlayerLevel is read inside the handler, so the popup uses the
					// player's level at tap time, not at SetContent time.
					UI.ShowGearDefDetailsPopup(rewardGear.gearDefId, PlayerManager.PlayerLevel);
				};
			}
		}
		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
