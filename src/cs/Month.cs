/*
 * Months numbered 1 to 12 from January, matching the 1 to 12 range of DateTime.Month rather than a
 * zero-based index.
 */
namespace CALNEVEL
{
    public enum Month
    {
        January = 1,
        February,
        March,
        April,
        May,
        June,
        July,
        August,
        September,
        October,
        November,
        December,
    }
}
