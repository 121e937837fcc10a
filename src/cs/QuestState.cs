/*
 * Quest states: Disabled 0, Unavailable 1, Available 2, Active 3, Complete 4.
 */
namespace CALNEVEL
{
    public enum QuestState
    {
        Disabled = 0,
        Unavailable,
        Available,
        Active,
        Complete
    }
}
