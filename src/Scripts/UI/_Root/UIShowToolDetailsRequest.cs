namespace CALNEVEL
{
	public class UIShowToolDetailsRequest : UIRequest
	{
		public ToolInst toolInst;
		public CmpInventoryItem cmpInventory;
	}
}
