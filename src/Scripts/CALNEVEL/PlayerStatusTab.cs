/*
 * Status tabs from Status 0 to Events 3. Count is 4.
 */
namespace CALNEVEL
{
    public enum PlayerStatusTab
    {
        Status = 0,
        Quests,
        Map,
        Events,

        Count
    }
}
