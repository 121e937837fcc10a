using System;

namespace CALNEVEL
{
	[Serializable]
	public class ChangeDisplayNameResponse : BaseServerResponse
	{
		public bool success;
		public string name;
	}
}
