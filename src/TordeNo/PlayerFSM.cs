/*
 * Player states: waiting, walking, dying and dead.
 */
namespace TordeNo
{
    public enum PlayerFSM
    {
        Waiting,Walking,Dying,Dead
    }


}
