/*
 * Three ad network options, numbered 0 to 2, with Unity as the default.
 */
namespace CALNEVEL
{
	public enum AdNetworkType
	{
		Unity,
		Chartboost,
		AdMob
	}
}
