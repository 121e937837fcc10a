using UnityEngine;

using PRIDALIN;

namespace CALNEVEL
{
	/// <summary>
	/// Stores the number of times the user has purchased this item product, and the
	/// dates of the first and last purchase.
	/// </summary>
	[System.Serializable]
	public class PurchaseData
	{
		public string identifier;
		public int purchaseCount;
		/// <summary>
		/// Purchase and other timestamps here are Unix seconds stored as int.
		/// </summary>
		public int firstPurchaseUnixTimestamp;
		public int lastPurchaseUnixTimestamp;
	}
    
	/// <summary>
	/// Records whether a social media platform has been followed.
	/// </summary>
	[System.Serializable]
	public class SocialMediaData
	{
		public SocialMediaPlatform platform;
		/// <summary>
		/// Stays false until the user follows the platform.
		/// </summary>
		public bool followed = false;
	}
	
	/// <summary>
	/// Ads bonus received. Updated after each advertising video watched.
	/// </summary>
	[System.Serializable]
	public class AdBonusData
	{
		public int adsLeft;
		public int expiresUnixTimestamp;
		/// <summary>
		/// Starts false for a freshly created record.
		/// </summary>
		public bool regenerated = false;
	}
}
