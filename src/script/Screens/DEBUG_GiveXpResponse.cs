using System;

namespace CALNEVEL
{
	[Serializable]
	public class DEBUG_GiveXpResponse : BaseServerResponse
	{
		public bool success;
		public float xp;
		public CharacterLevelUpData levelUpData;
	}
}
