using System;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// One tier of a monster's mastery in the bestiary, full once the player's mastery of it reaches the tier.
	/// Prefab Resources/UI/Components/CmpBeastMastery: a UISprite on the root.
	/// </summary>
	public class CmpBeastMastery : TinyCmp
	{
		const string CMP_NAME = "CmpBeastMastery";
		public const string FULL_SPRITE = "icon_mastery_full";
		public const string EMPTY_SPRITE = "icon_mastery_empty";
		static GameObject prefab;

		[NonSerialized] public UISprite sprite;

		public static CmpBeastMastery Spawn(Transform parent)
		{
			CmpBeastMastery cmp = UIComponents.ObjFromPrefab<CmpBeastMastery>(ref prefab, CMP_NAME, parent) as CmpBeastMastery;
			if (cmp.sprite == null)
			{
				cmp.sprite = cmp.gameObject.GetComponent<UISprite>();
			}
			return cmp;
		}

		public void SetInfo(MonsterDef monsterDef, int tier)
		{
			sprite.spriteName = PlayerManager.monsterMastery.GetMasteryLevel(monsterDef) >= tier ? FULL_SPRITE : EMPTY_SPRITE;
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
