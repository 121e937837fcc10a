/*
 * Guide hand states: Inactive 0, Moving 1 and AtTarget 2.
 */
namespace CALNEVEL
{
    public enum GuideHandState
    {
        Inactive,
        Moving,
        AtTarget
    }
}
