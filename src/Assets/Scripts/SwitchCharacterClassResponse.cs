using System;

namespace CALNEVEL
{
	[Serializable]
	public class SwitchCharacterClassResponse : BaseServerResponse
	{
		public bool success;
		public int newSelectedClass;
		public bool removedEmberprint;
	}
}
