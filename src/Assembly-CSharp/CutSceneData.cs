using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    /// <summary>
    /// This object holds the NPC, prop and UI prop defs used by cut scenes, so we don't need to resource load them every time.
    /// </summary>
    [CreateAssetMenuAttribute(fileName = "CutSceneData", menuName = "DQ2/CutSceneData")]
    public class CutSceneData : ScriptableObject
    {
        /// <summary>The NPCDef we will keep track of.</summary>
        public NPCDef[] npcs;
        /// <summary> The PropDefs</summary>
        public PropDef[] props;
        /// <summary> The UI Prop Def</summary>
        public UIPropDef[] uiProps;
        /// <summary> The Guild Unlock Cutscene.</summary>
        [Header("UI Only Cutscenes")]
        public CutScene GuildUnlockScene;

        // Keep all logic for getting data out of this object here.
        Dictionary<Character, NPCDef> _npcs;
        Dictionary<int, PropDef> _props;
        Dictionary<int, UIPropDef> _uiProps;
        /// <summary>
        /// This will build up a lookup table for the NPCDefs.
        /// The lookup table gets rebuilt if its count no longer matches the array.
        /// </summary>
        /// <returns>The NPCDef for an NPC type if it exists.</returns>
        public NPCDef GetNPCDef(Character chara)
        {
            // The table is rebuilt only when it was never built or the array length changed.
            // Replacing an entry while keeping the same length keeps the old table. Each character
            // may appear only once, since Dictionary.Add throws on a duplicate key.
            if (_npcs == null || _npcs.Count != npcs.Length)
            {
                _npcs = new  Dictionary<Character, NPCDef>();
                for (int i = 0; i < npcs.Length; i++)
                {
                    _npcs.Add(npcs[i].character, npcs[i]);
                }
            }

            NPCDef result;
            if (_npcs.TryGetValue(chara, out result))
                return result;

            return null;
        }

        /// <summary>
        /// Will get you a prop def from the prop def list via the ID of the prop def.
        /// </summary>
        /// <param name="id">The ID you wanted to get from the database.</param>
        /// <returns>The prop def, from the databse.</returns>
        public PropDef GetPropDef(int id)
        {
            // Same rebuild rule as GetNPCDef, keyed on PropDef.id. Two props with the same id make
            // Add throw.
            if(_props == null || _props.Count != props.Length)
            {
                _props = new Dictionary<int, PropDef>();
                for(int i = 0; i < props.Length; i++)
                {
                    _props.Add(props[i].id, props[i]);
                }
            }

            PropDef result;
            if(_props.TryGetValue(id, out result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// Will get you a UI prop def from the UI prop def list via the ID of the UI prop def.
        /// </summary>
        /// <param name="id">The ID you wanted to get from the database.</param>
        /// <returns>The UI prop def, from the databse.</returns>
        public UIPropDef GetUIPropDef(int id)
        {
            // Same rebuild rule, keyed on UIPropDef.id, so ids must be unique across uiProps.
            if (_uiProps == null || _uiProps.Count != uiProps.Length)
            {
                _uiProps = new Dictionary<int, UIPropDef>();
                for (int i = 0; i < uiProps.Length; i++)
                {
                    _uiProps.Add(uiProps[i].id, uiProps[i]);
                }
            }

            UIPropDef result;
            // An id with no def returns null instead of throwing, so callers must check the
            // result.
            if (_uiProps.TryGetValue(id, out result))
            {
                return result;
            }

            return null;
        }
    }
}
