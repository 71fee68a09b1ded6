/*
 * Match mode: Arcade or Normal, used to tell the two apart.
 */
namespace TordeNo
{
    public enum PartidaType
    {
        Arcade,
        Normal
    }


}
