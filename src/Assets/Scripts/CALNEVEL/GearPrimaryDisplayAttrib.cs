/*
 * Reuses DisplayAttrib's numbers for DEF, STR, DEX and INT; None is 0.
 */
namespace CALNEVEL
{
    public enum GearPrimaryDisplayAttrib
    {
        None = 0,
        DEF = 5,
        STR = 2,
        DEX = 3,
        INT = 7,
    }
}
