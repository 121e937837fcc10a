using System;

namespace CALNEVEL
{
    [Serializable]
    public class RydianNodeDef
    {
        public int id;
        public int mapNodeId;
        public float spawnChance;
    }
}
