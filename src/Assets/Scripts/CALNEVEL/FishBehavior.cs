/*
 * Fish behavior states, with Wander as 0 and Fleeing as 7.
 */
namespace CALNEVEL
{
    public enum FishBehavior
    {
        Wander,
        Still,
        Baited,
        Nibbling,
        BackingOff,
        HookedReeling,
        HookedFighting,
        Fleeing
    }
}
