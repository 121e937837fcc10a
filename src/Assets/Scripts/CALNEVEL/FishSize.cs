/*
 * Fish sizes ordered largest first, so Large is 0 and Tiny 3.
 */
namespace CALNEVEL
{
    public enum FishSize
    {
        Large,
        Medium,
        Small,
        Tiny
    }
}
