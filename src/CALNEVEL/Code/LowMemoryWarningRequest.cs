using System;

namespace CALNEVEL
{
	[Serializable]
	public class LowMemoryWarningRequest : BaseServerRequest
	{
		public string guid;
		public int pId;
		public string clientVersion;
		public float appRunningDuration;
		public string deviceModel;
		public string os;
		public int memorySize;
		public string currentScreen;
		public string currentInnerScreen;
		public string currentSubscreen;
		public string currentPopup;
		public string gameState;
		public long battleId;
		public int areaId;
		public int nodeId;
	}
}
