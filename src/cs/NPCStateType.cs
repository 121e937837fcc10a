/*
 * NPC states NonResident -1, Closed 0 and InTown 1, all set explicitly.
 */
namespace CALNEVEL
{
    public enum NPCStateType
    {
        NonResident = -1,
        Closed = 0,
        InTown = 1
    }
}
