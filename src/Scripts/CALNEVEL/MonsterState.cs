/*
 * Monster lifecycle states Alive 0, Dying 1, Dead 2, the same values as LootDropletState.
 */
namespace CALNEVEL
{
    public enum MonsterState
    {
        Alive = 0,
        Dying,
        Dead
    }
}
