/*
 * Minecart animations from idle 0 through hit_medium 6, with COUNT equal to 7.
 */
namespace CALNEVEL
{
    public enum MinecartAnimType
    {
        idle = 0,
        ride_straight,
        ride_right,
        ride_left,
        jump,
        hit_small,
        hit_medium,
        COUNT
    }
}
