using System;

namespace CALNEVEL
{
	[Serializable]
	public class NotInGuildResponse : BaseServerResponse
	{
		public bool notInGuild;
	}
}
