/*
 * Holds a position and a direction value for a rat hole.
 */
namespace TordeNo
{
    class RatHole
    {
        public int x;
        public int y;
        public int dir;

    }
}
