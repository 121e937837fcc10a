/*
 * Footstep kinds: None 0, Dust 1, Shadow 2 and Liquid 3.
 */
namespace CALNEVEL
{
    public enum FootStepType
    {
        None, Dust, Shadow, Liquid
    }
}
