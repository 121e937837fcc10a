using System;

namespace CALNEVEL
{
	[Serializable]
	public class SpecialOfferNotificationDef
	{
		public string titleToken;
		public string messageToken;

		public string LocalizedTitle { get { return LocalizationManager.GetText(titleToken); } }
		public string LocalizedMessage { get { return LocalizationManager.GetText(messageToken); } }
	}
}
