using UnityEngine;

namespace CALNEVEL
{
    // base of the game's data assets (boss data, area defs, effect defs ...)
    public class TinyData : ScriptableObject
    {
    }
}
