using System;
using UnityEngine;

namespace CALNEVEL
{
    [Serializable]
    public class MonsterBuddyData
    {
        public int monsterDefID;
        public int count;
        public Vector2 positionOffset;
        public bool disableRewards;
    }
}
