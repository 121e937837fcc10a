namespace CALNEVEL
{
	public enum SocialMediaPlatform
	{
		Facebook,
		Twitter
	}
}
