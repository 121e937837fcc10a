using System;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// One heart of the choose-a-chest minigame. Prefab Resources/UI/Components/CmpChooseChestHeart: a UISprite on the
	/// root, showing "heart_full" or "heart_empty" of its atlas.
	/// </summary>
	public class CmpChooseChestHeart : TinyCmp
	{
		const string CMP_NAME = "CmpChooseChestHeart";
		public const string FULL_SPRITE = "heart_full";
		public const string EMPTY_SPRITE = "heart_empty";
		static GameObject prefab;

		[NonSerialized] public UISprite sprite;
		[NonSerialized] public int index;

		public static CmpChooseChestHeart Spawn(Transform parent, int index)
		{
			CmpChooseChestHeart cmp = UIComponents.ObjFromPrefab<CmpChooseChestHeart>(ref prefab, CMP_NAME, parent) as CmpChooseChestHeart;
			if (cmp.sprite == null)
			{
				cmp.sprite = cmp.gameObject.GetComponent<UISprite>();
			}
			cmp.index = index;
			cmp.transform.SetSiblingIndex(index);
			cmp.sprite.spriteName = FULL_SPRITE;
			return cmp;
		}

		public void UpdateForHealth(float health)
		{
			sprite.spriteName = index < health ? FULL_SPRITE : EMPTY_SPRITE;
		}

		public void Pop()
		{
			transform.Pop(0.1f, 0.1f);
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
