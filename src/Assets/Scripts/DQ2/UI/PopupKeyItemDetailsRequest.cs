/*
 * Carries the shop key item def that PopupKeyItemDetails.SetContent displays.
 */
using PRIDALIN;
using UnityEngine;

namespace CALNEVEL
{
	public class PopupKeyItemDetailsRequest : UIRequest
	{
		public IAPShopKeyItemDef def;
	}
}
