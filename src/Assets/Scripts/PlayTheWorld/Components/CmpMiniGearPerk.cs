using System;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// A small mark for one perk of a gear (one per perk under the gear's icon).
	/// Prefab Resources/UI/Components/CmpMiniGearPerk: a UISprite on the root.
	/// </summary>
	public class CmpMiniGearPerk : TinyCmp
	{
		const string CMP_NAME = "CmpMiniGearPerk";
		static GameObject prefab;

		public static CmpMiniGearPerk Spawn(Transform parent)
		{
			return UIComponents.ObjFromPrefab<CmpMiniGearPerk>(ref prefab, CMP_NAME, parent) as CmpMiniGearPerk;
		}

		public override void Destroy()
		{
			base.Destroy();
			ObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
