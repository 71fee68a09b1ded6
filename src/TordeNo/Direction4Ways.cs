/*
 * Four directions, clockwise from Up at 0, with None as -1.
 */
namespace TordeNo
{
    public enum Direction4Ways
    {
        None = -1,
        Up = 0,
        Right,
        Down,
        Left
    }



}
