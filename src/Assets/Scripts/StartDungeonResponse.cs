using System;

namespace CALNEVEL
{
	[Serializable]
	public class StartDungeonResponse : BaseServerResponse
	{
		public bool success;
		public int freePlayTimestampUnix;
	}
}
