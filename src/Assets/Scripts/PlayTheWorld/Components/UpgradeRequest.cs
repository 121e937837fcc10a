using System;

namespace CALNEVEL
{
	[Serializable]
	public class UpgradeRequest : AuthenticatedServerRequest
	{
		public static bool inRequest = false;
		public UpgradeType upgradeType;
		public int defId;

		[NonSerialized]
		public Action onSuccess;
	}
}
