/*
 * Projectile movement modes from NonHoming 0 through StraightForward 6.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum ProjectileAI
    {
        NonHoming = 0,
        Homing,
        Boomerang,
        SinWave,
        FollowPath,
        Parasite,
        StraightForward
    }
}
