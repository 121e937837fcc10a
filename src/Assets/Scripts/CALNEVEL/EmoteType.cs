/*
 * Emote kinds, with Idle as the zero default and Other last.
 */
namespace CALNEVEL
{
    public enum EmoteType
    {
        Idle,
        Surprise,
        Other
    }
}
