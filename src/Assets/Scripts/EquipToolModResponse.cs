using System;

namespace CALNEVEL
{
	[Serializable]
	public class EquipToolModResponse : BaseServerResponse
	{
		public bool success;
	}
}
