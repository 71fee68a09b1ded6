/*
 * Eight directions: the four cardinal ones clockwise from 0, then the diagonals from 4.
 */
namespace TordeNo
{
    public enum Direction8Ways
    {
        Up = 0,
        Right,
        Down,
        Left,
        UpRight,
        DownRight,
        DownLeft,
        UpLeft
    }

 
}
