using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    [CreateAssetMenu(fileName = "MonsterStateDef", menuName = "DQ2/Defs/MonsterStateDef")]
    public class MonsterStateDef : TinyData
    {
        public List<MonsterStateTree> monsterStates = new List<MonsterStateTree>();
    }
}
