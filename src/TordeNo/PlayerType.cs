/*
 * The four playable characters: cow, pig, rooster and cat.
 */
namespace TordeNo
{
    public enum PlayerType
    {
        Cow,
        Pig,
        Rooster,
        Cat
    }

}
