/*
 * Fish control states numbered Leave 0 through Disabled 3.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum FishControlState
    {
        Leave,
        Release,
        PullIn,
        Disabled
    }
}
