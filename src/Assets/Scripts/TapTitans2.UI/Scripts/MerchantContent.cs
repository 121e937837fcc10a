namespace CALNEVEL
{
	// What the shop screen shows: the merchant's def, the server's answer with its wares and gold, and when that
	// answer came (Time.realtimeSinceStartup), to count the time left before the wares change.
	public class MerchantContent
	{
		public MerchantShopDef merchantDef;
		public SyncMerchantResponse merchantResponse;
		public float syncTime;
	}
}
