namespace CALNEVEL
{
	public class AbilityDetailsRequest : UIRequest
	{
		public CmpInventoryItem item;
	}
}
