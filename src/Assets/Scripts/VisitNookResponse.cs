using System;

namespace CALNEVEL
{
	[Serializable]
	public class VisitNookResponse : BaseServerResponse
	{
		public bool success;
		public FishNookInstance nookInstance;
		public AnglerData anglerData;
	}
}
