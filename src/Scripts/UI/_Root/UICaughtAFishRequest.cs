namespace CALNEVEL
{
	public class UICaughtAFishRequest : UIRequest
	{
		public FishInstance caught;
	}
}
