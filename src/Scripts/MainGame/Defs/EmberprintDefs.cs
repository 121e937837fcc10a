/*
 * Asset that indexes emberprint definitions by type in a static dictionary. OnEnable fills the
 * dictionary from the data array and keeps the first entry per type. The static GetDef rebuilds it
 * through Game.Def when it is null or empty, then returns the match, or null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    [CreateAssetMenu(fileName = "EmberprintDefs", menuName = "DQ2/Defs/EmberprintDefs")]
    public class EmberprintDefs : ScriptableObject
    {
        public Emberprint emberprintPrefab;
        public EmberprintDef[] data;
        /// <summary>
        /// Because this table is static, every instance shares it. Any asset whose OnEnable runs
        /// with a non-empty data array replaces the whole table.
        /// </summary>
        public static Dictionary<EmberprintType, EmberprintDef> defs;

        public static EmberprintDef GetDef(EmberprintType type)
        {
            if (defs.IsNullOrEmpty())
            {
                Game.Def.emberprintDefs.OnEnable();
            }

            EmberprintDef def = null;
            defs.TryGetValue(type, out def);

            return def;
        }


        private void OnEnable()
        {
            if (data != null && data.Length > 0)
            {
                defs = new Dictionary<EmberprintType, EmberprintDef>(new EmberprintTypeComparer());

                for (int i = 0; i < data.Length; i++)
                {
                    EmberprintDef def = data[i];
                    EmberprintDef existingDef;
                    // If two entries share a type, only the earlier one is kept; Add would throw
                    // on a repeated key.
                    if (!defs.TryGetValue(def.type, out existingDef))
                    {
                        defs.Add(def.type, def);
                    }
                }
            }
        }
    }
}
