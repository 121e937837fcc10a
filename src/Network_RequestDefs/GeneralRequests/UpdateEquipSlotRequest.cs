/*
 * Serializable request and response shapes for the call that records which instance fills one
 * equip slot of a class on the server.
 */
using System;

namespace CALNEVEL
{
	[Serializable]
	public class UpdateEquipSlotRequest : AuthenticatedServerRequest
	{
		public int classDefId;
		public int slotType;
		public int slotIndex;
		public long instanceId;
	}
	
	[Serializable]
	public class UpdateEquipSlotResponse : BaseServerResponse
	{
		public bool success;
	}
}
