using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    [CreateAssetMenu(fileName = "GenEffectDefs", menuName = "DQ2/Defs/GenEffectDefs")]
    public class GenEffectDefs : TinyData
    {
        public GenEffect genEffectPrefab;
        public GenEffectDefEntry[] data;

        private Dictionary<GenEffectType, GenEffectDef> _genEffectDefs;

        public GenEffectDef GetDef(GenEffectType type)
        {
            if (_genEffectDefs == null)
            {
                OnEnable();
            }
            GenEffectDef def;
            _genEffectDefs.TryGetValue(type, out def);
            return def;
        }

        private void OnEnable()
        {
            _genEffectDefs = new Dictionary<GenEffectType, GenEffectDef>();
            if (data != null)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    if (!_genEffectDefs.ContainsKey(data[i].type))
                    {
                        _genEffectDefs.Add(data[i].type, data[i].def);
                    }
                }
            }
        }
    }
}
