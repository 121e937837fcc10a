/*
 * Asset that holds every breakable definition and serves it by type. OnEnable builds a dictionary
 * from the data array and keeps the first entry for each type. GetDef rebuilds that dictionary
 * when it is null or empty, then returns the matching entry, or null if none matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    [CreateAssetMenu(fileName = "BreakableDefs", menuName = "DQ2/Defs/BreakableDefs")]
    public class BreakableDefs : TinyData
    {
        public Breakable breakablePrefab;
        public BreakableDef[] data;

        public Dictionary<BreakableType, BreakableDef> breakableDefs;

        public BreakableDef GetDef(BreakableType type) 
        {
            // The lookup table only exists after OnEnable has run with a non-empty data array, so
            // a missing or empty table triggers a rebuild here.
            if (breakableDefs.IsNullOrEmpty())
            {
                // The rebuild runs on the asset held by Game.Def. It fills this instance's table
                // only when this instance is that same asset.
                Game.Def.breakableDefs.OnEnable();
            }

            BreakableDef def = null;
            breakableDefs.TryGetValue(type, out def);

            return def;
        }

        private void OnEnable()
        {
            if (data != null && data.Length > 0)
            {
                breakableDefs = new Dictionary<BreakableType, BreakableDef>(new BreakableTypeComparer());

                for (int i = 0; i < data.Length; i++)
                {
                    BreakableDef def = data[i];
                    BreakableDef existingDef;
                    // A duplicate type is skipped instead of being added again, because
                    // Dictionary.Add would throw on a repeated key.
                    if (!breakableDefs.TryGetValue(def.type, out existingDef))
                    {
                        breakableDefs.Add(def.type, def);
                    }
                }
            }
        }

    }
}
