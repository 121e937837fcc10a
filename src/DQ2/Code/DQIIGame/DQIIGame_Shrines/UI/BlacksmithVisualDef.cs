/*
 * Serializable data pairing a blacksmith id with its idle and hammer animation clips.
 */
using UnityEngine;

namespace CALNEVEL
{
    [System.Serializable]
    public class BlacksmithVisualDef
    {
        public int blacksmithId;
        public UITinyAnimClip idleClip;
        public UITinyAnimClip hammerClip;
    }
}
