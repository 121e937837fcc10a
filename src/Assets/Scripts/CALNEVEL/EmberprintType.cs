/*
 * Emberprint types; Normal, valued zero, is the only member.
 */
namespace CALNEVEL
{
    public enum EmberprintType
    {
        Normal
    }
}
