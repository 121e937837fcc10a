using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    [CreateAssetMenu(fileName = "SpecialAttackDefs", menuName = "DQ2/Defs/SpecialAttackDefs")]
    public class SpecialAttackDefs : TinyData
    {
        public float specialAttackStartTime;
        public float onDmgDepleteTime;
        public SpecialAttackAnimRefs animRefs;

        public SpecialAttackDef[] data;

        private static Dictionary<int, SpecialAttackDef> _defs;

        public static SpecialAttackDef GetDefOfId(int id)
        {
            if (_defs == null)
            {
                Game.Def.specialAttackDefs.OnEnable();
            }
            SpecialAttackDef def;
            _defs.TryGetValue(id, out def);
            return def;
        }

        private void OnEnable()
        {
            _defs = new Dictionary<int, SpecialAttackDef>();
            if (data != null)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    if (!_defs.ContainsKey(data[i].id))
                    {
                        _defs.Add(data[i].id, data[i]);
                    }
                }
            }
        }
    }
}
