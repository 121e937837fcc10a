/*
 * Why a fish flees; NotFleeing, valued 0, marks no flight.
 */
namespace CALNEVEL
{
    public enum FleeingReason
    {
        NotFleeing,
        FishGod,
        PulledOut,
        Ignored,
        LineBroke,
        TooFar
    }
}
