using System;

namespace CALNEVEL
{
    [Serializable]
    public class PlayerPerkDefDataFile : BaseDataFile
    {
        public float perkProgAnimCD;
        public PlayerPerkDef[] perkDefs;
    }
}
