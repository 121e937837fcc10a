using System;
using UnityEngine;

namespace CALNEVEL
{
	public partial class CmpChestReward : TinyCmp
	{

		/// <summary>
		/// Spawn an instance from prefab. If no instance exists, the pool will populate itself to accommodate.
		/// </summary>
		public static CmpChestReward Spawn(Transform parent)
		{
			// Unlike CmpCharacterStats.Spawn, this sets no content. The caller must call
			// SetContent.
			CmpChestReward cmp = UIComponents.ObjFromPrefab<CmpChestReward> (ref prefab, CMP_NAME, parent) as CmpChestReward;

			if (!cmp.instafound)
				cmp.Instafind();


			return cmp;
		}

		/// <summary>
		/// Implementation of IDestroyable
		/// </summary>
		public override void Destroy ()
		{
			// Call base class to finish deactivate process.
			base.Destroy();

			// Despawn from object pool.
			ObjectPooling.Despawn(this, CMP_NAME);
		}

		public int min;
		public int max;

		public void SetContent(String iconImage, int min, int max)
		{
			this.min = min;
			this.max = max;

			Icon_UISprite.spriteName = iconImage;
			String str = LocalizationManager.GetText ("ui_chest_details_content_amounts");
			// The localized text carries {MIN} and {MAX}. With min 2 and max 5 they become "2" and
			// "5".
			str = str.Replace("{MIN}", min.ToString());
			str = str.Replace("{MAX}", max.ToString());
			Amount_UILabel.text = str;
			// Anchors are refreshed after the text and sprite change, and the root widget last, so
			// the layout follows the new sizes.
			Amount_UILabel.ResetAndUpdateAnchors();
			Icon_UISprite.ResetAndUpdateAnchors ();
			Icon_UISprite.MakePixelPerfect();
			CmpChestReward_UIWidget.ResetAndUpdateAnchors();

		}
	}
}
