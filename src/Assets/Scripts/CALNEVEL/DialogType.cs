/*
 * Two dialog presentation styles: FlowText is 0 and PauseText is 1.
 */
namespace CALNEVEL
{
    public enum DialogType
    {
        FlowText,
        PauseText
    }
}
