/*
 * Dialog answers numbered One 0 to Three 2, with NoChoice set to -1.
 */
namespace CALNEVEL
{
    public enum DialogChoice
    {
        NoChoice = -1,
        One,
        Two,
        Three,
    }
}
