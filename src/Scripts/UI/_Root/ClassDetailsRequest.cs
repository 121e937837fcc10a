namespace CALNEVEL
{
	public class ClassDetailsRequest : UIRequest
	{
		public CmpInventoryItem item;
	}
}
