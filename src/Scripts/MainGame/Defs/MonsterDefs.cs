using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    [CreateAssetMenu(fileName = "MonsterDefs", menuName = "DQ2/Defs/MonsterDefs")]
    public class MonsterDefs : TinyData
    {
        public List<MonsterDef> monsterDefs = new List<MonsterDef>();

        [Header("Death Flicker")]
        public bool useDeathFlicker = true;
        public float deathStartFlickerDelay;
        public float deathFlickerTime = 0.3f;
        public float deathFlickerTotalTime = 2.0f;

        private Dictionary<int, MonsterDef> _defsById;

        public MonsterDef GetDefOfId(int id)
        {
            if (_defsById == null)
            {
                OnEnable();
            }
            MonsterDef def;
            _defsById.TryGetValue(id, out def);
            return def;
        }

        private void OnEnable()
        {
            _defsById = new Dictionary<int, MonsterDef>();
            for (int i = 0; i < monsterDefs.Count; i++)
            {
                MonsterDef def = monsterDefs[i];
                if (def != null && !_defsById.ContainsKey(def.id))
                {
                    _defsById.Add(def.id, def);
                }
            }
        }
    }
}
