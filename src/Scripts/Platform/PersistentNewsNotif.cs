using System;

namespace CALNEVEL
{
	// a news item to announce on the device at a given time
	[Serializable]
	public class PersistentNewsNotif
	{
		public int notifId;
		public string titleToken;
		public string bodyToken;
		public int showAtUnixTime;

		public string Title { get { return LocalizationManager.GetText(titleToken); } }
		public string Body { get { return LocalizationManager.GetText(bodyToken); } }

		public int SecondsRemaining()
		{
			return showAtUnixTime - ServerManager.CurrentUnixTime;
		}
	}
}
