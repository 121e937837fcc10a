/*
 * Cutscene object kinds use distinct power-of-two values, so they can combine as bits.
 */
namespace CALNEVEL
{
    public enum CutSceneObjectType
    {
        NonObject = 0,
        Prop = 1,
        NPC = 2,
        Monster = 4,
        UIProp = 8,
        Camera = 16,
        Dash = 32
    }
}
