using UnityEngine;

namespace CALNEVEL
{
    /// <summary>
    /// Values are implicit: StateDriven is 0, CloseBuddy 1, None 2, so None is not the default.
    /// </summary>
    public enum MonsterAIType
    {
        /** 
         * Default monster behavior.  Used in-game during exploration.
         */
        StateDriven,

        /** 
         * Used for fake monster object to prevent warping/offscreen to be destroyed (to be a follower for example)
         */
        CloseBuddy,

        /** 
         * Used for decoration only.
         */
        None
    }
}
