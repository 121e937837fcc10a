using System;

namespace CALNEVEL
{
	[Serializable]
	public class CreateEmberprintResponse : BaseServerResponse
	{
		public bool success;
		public int startingNodeId;
	}
}
