/*
 * Dialog moods, numbered Happy 0 through Scared 4 in declared order.
 */
namespace CALNEVEL
{
    public enum DialogMood
    {
        Happy, Sad, Angry, Normal, Scared
    }
}
