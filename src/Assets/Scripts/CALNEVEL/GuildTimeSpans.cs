/*
 * Guild time spans, Week 0 through Overall 3 in declared order.
 */
namespace CALNEVEL
{
    public enum GuildTimeSpans
    {
        Week,
        Month,
        Tournament,
        Overall
    }
}
