/*
 * Wraps the integer id of a single touch in a struct.
 */
namespace CALNEVEL
{
    public struct GrabTouch
    {
        public int id;
    }
}
