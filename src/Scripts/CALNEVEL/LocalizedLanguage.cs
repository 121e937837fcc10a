namespace CALNEVEL
{
	public enum LocalizedLanguage
	{
		English,
		French,
		Italian,
		German,
		Spanish,
		Chinese,
		Korean,
		Japanese
	}
}
