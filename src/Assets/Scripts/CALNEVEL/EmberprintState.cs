/*
 * Emberprint lifecycle states; Disabled is 0, the default for unassigned fields.
 */
namespace CALNEVEL
{
    public enum EmberprintState
    {
        Disabled,
        Active,
        Printed
    }
}
