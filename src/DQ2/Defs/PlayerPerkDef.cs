using System;

namespace CALNEVEL
{
    [Serializable]
    public class PlayerPerkDef
    {
        public int id;
        public bool disable;
        public int sortOrder;

        public PlayerStat stat;
        public long amount;

        public Attrib effectAttribute;
        public float effectAmount;

        public string LocalizedName { get { return LocalizationManager.GetText("player_perk_name_" + id); } }
    }
}
