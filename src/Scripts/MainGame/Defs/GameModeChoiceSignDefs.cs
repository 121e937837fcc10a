/*
 * Asset that maps each game-mode choice sign type to its definition, using a static dictionary
 * shared by all instances. OnEnable builds the table from the data array, and the first entry wins
 * for a repeated sign type. GetDef is static and needs no instance. If the table is null or empty,
 * GetDef first rebuilds it on the asset held by Game.Def, then returns the match, or null when the
 * type is absent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    [CreateAssetMenu(fileName = "GameModeChoiceSignDefs", menuName = "DQ2/Defs/GameModeChoiceSignDefs")]
    public class GameModeChoiceSignDefs : ScriptableObject
    {
        public GameModeChoiceSign gameModeChoiceSignPrefab;

        public GameModeChoiceSignDef[] data;

        public static Dictionary<GameModeChoiceSignType, GameModeChoiceSignDef> defs;

        public static GameModeChoiceSignDef GetDef(GameModeChoiceSignType type)
        {
            // The table is filled only by OnEnable and only when data has entries, so here it is
            // rebuilt on demand.
            if (defs.IsNullOrEmpty())
            {
                Game.Def.gameModeChoiceSignDefs.OnEnable();
            }

            GameModeChoiceSignDef def = null;
            defs.TryGetValue(type, out def);
            return def;
        }

        private void OnEnable()
        {
            if (data != null && data.Length > 0)
            {
                defs = new Dictionary<GameModeChoiceSignType, GameModeChoiceSignDef>(new GameModeChoiceSignTypeComparer());

                for (int i = 0; i < data.Length; i++)
                {
                    GameModeChoiceSignDef def = data[i];
                    GameModeChoiceSignDef existingDef;
                    // This set is keyed on signType. An entry whose sign type already appears
                    // earlier in the array is ignored.
                    if (!defs.TryGetValue(def.signType, out existingDef))
                    {
                        defs.Add(def.signType, def);
                    }
                }
            }
        }
    }
}
