using System;

namespace CALNEVEL
{
	[Serializable]
	public class SpecialCaseServerResponse : BaseServerResponse
	{
		public bool inMaintenance;
		public bool highLoad;
		public bool versionMismatch;
		public string currentServerVersion;
		public bool error;
		public string message;
		public bool localizedMessage;
		public bool invalidSession;
		public bool banned;
		public int bannedPlayerId;
	}
}
