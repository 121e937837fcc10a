using UnityEngine;

namespace CALNEVEL
{
	// The component of the merchant prefab (MerchantDefs.merchantPrefab); its look is MerchantDefs.GetDef(curType).
	public class Merchant : MonoBehaviour
	{
		public MerchantType curType;
	}
}
