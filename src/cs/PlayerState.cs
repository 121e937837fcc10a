/*
 * Player states from Alive 0 to TutorialDying 7. Normal is an alias equal to Alive.
 */
namespace CALNEVEL
{
    public enum PlayerState
    {
        Alive = 0,
        Dying,
        Dead,
        DeadWait,
        SwitchingLanes,
        Block,
        RidingMinecart,
        TutorialDying,
        Normal = Alive
    }
}
