namespace CALNEVEL
{
	public static class CurrencyTypeExtensions
	{
		public static string GetIconName(this CurrencyType type)
		{
			switch (type)
			{
				case CurrencyType.Gold:
					return "icon_coin";
				case CurrencyType.Gem:
					return "icon_gem";
				default:
					return string.Empty;
			}
		}
	}
}
