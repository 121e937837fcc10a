/*
 * GearSpecialBlock holds only None 0, leaving Count equal to 1.
 */
namespace CALNEVEL
{
    public enum GearSpecialBlock
    {
        None = 0,
        Count = 1
    }
}
