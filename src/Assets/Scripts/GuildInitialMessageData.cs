using System;

namespace CALNEVEL
{
	[Serializable]
	public class GuildInitialMessageData
	{
	}
}
