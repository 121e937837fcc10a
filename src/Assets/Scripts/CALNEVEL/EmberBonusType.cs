/*
 * Three ember bonus kinds, with Normal as the zero default.
 */
namespace CALNEVEL
{
    public enum EmberBonusType
    {
        Normal,
        Loop,
        Dragon
    }
}
