
/*
 * Direction choices, both absolute and relative to Current, with None as zero.
 */
namespace CALNEVEL
{
    public enum Directional
    {
        None,
        Current,
        Up,
        Down,
        Left,
        Right,
        Opposite,
        LeftTurn,
        RightTurn
    }
}
