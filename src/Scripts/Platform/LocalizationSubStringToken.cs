using System;

namespace CALNEVEL
{
	// a placeholder of a localized text, e.g. "{AMOUNT}", and what it stands for
	[Serializable]
	public class LocalizationSubStringToken
	{
		public string token;
		public string value;

		public string Replace(string text)
		{
			return text.Replace(token, value);
		}
	}
}
