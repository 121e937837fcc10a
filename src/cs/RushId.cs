/*
 * Explicit rush ids: ShiftingSands 13, RuinedTemple 30, CityOfTheDead 31 and FoggyBog 55.
 */
namespace CALNEVEL
{
    public enum RushId
    {
        ShiftingSands = 13,

        RuinedTemple = 30,

        CityOfTheDead = 31,

        FoggyBog = 55,
    }
}
