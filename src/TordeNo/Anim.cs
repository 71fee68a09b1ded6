/*
 * Integer codes 0 to 7 for animation states; because they are static readonly rather than const,
 * they cannot be used as switch case labels.
 */
namespace TordeNo
{
    public static class Anim
    {
		public static readonly int Wait = 0;
	    public static readonly int Walk = 1;
	    public static readonly int Die = 2;
	    public static readonly int Victory = 3;
	    public static readonly int OpenDoor = 4;
	    public static readonly int CloseDoor = 5;
	    public static readonly int Attack = 6;
		public static readonly int Panic = 7;
    }
}
