namespace CALNEVEL
{
	public static class CharacterClassExtensions
	{
		public static string LocalizedName(this CharacterClass characterClass)
		{
			return LocalizationManager.GetText("ui_class_name_" + ((int)characterClass).ToString());
		}

		public static string SmallIconName(this CharacterClass characterClass)
		{
			return "class_icon_" + characterClass.ToString().ToLower() + "_sm";
		}
	}
}
