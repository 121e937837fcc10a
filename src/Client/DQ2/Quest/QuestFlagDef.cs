using System;

namespace CALNEVEL
{
	[Serializable]
	public class QuestFlagDef
	{
		public int id;
	}
}
