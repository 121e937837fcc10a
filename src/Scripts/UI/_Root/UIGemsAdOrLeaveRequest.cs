namespace CALNEVEL
{
	public class UIGemsAdOrLeaveRequest : UIRequest
	{
		public GemsAdOrLeaveRequestType requestType;
		public bool forced;
		public float percent;
		public float gracePeriod;
	}
}
