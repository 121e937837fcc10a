using System;

namespace CALNEVEL
{
    [Serializable]
    public class ToolModDef
    {
        public int id;
        public int unlockLevel;
        public float cooldown;

        public string Name { get { return LocalizationManager.GetText("tool_mod_name_" + id); } }
        public string Icon { get { return "tool_mod_icon_" + id; } }
    }
}
