/*
 * Displayed attributes carry fixed, non-sequential numbers; NONE is -1 and declared order is not
 * numeric.
 */
namespace CALNEVEL
{
    public enum DisplayAttrib
    {
        ATK = 44,
        DPS = 141,
        STR = 2,
        DEX = 3,
        AGI = 4,
        DEF = 5,
        MDEF = 6,
        INT = 7,
        RES = 8,
        LUCK = 9,
        NONE = -1,
    }
}
