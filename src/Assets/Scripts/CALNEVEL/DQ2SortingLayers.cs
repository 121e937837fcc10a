/*
 * Sorting layers numbered Default 0 to PropsOverall 6, so Count equals 7.
 */
namespace CALNEVEL
{
    public enum DQ2SortingLayers
    {
        Default,
        TilemapBottom,
        GroundEffect,
        Shadows,
        TilemapTop,
        TilemapOver,
        PropsOverall,

        Count
    }
}
