namespace CALNEVEL
{
	// a popup telling of something new the player got (an ability, a key item, a tool), maybe waiting for a screen
	public class PopupNewThingRequest : UIRequest
	{
		public object thing;
		public string name;
		public string iconName;
		public UIAtlas iconAtlas;
		public UISubType queuedFor = UISubType.None;

		public PopupNewThingRequest(AbilityDef def)
		{
			thing = def;
			name = def.LocalizedName;
			iconName = def.IconSpriteName;
			iconAtlas = Game.Def.uiAtlas;
		}

		public PopupNewThingRequest(KeyItemDef def)
		{
			thing = def;
			name = def.Name;
			iconName = def.Icon;
			iconAtlas = Game.Def.miscAtlas;
		}

		public PopupNewThingRequest(ToolDef def)
		{
			thing = def;
			name = def.LocalizedName;
			iconName = def.Icon;
			iconAtlas = Game.Def.uiAtlas;
		}
	}
}
