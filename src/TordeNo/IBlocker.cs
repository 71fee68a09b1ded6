/*
 * Lets an object decide whether it blocks a given IngameLiveThing.
 */
namespace TordeNo
{
    public interface IBlocker
    {
        bool canBlock(IngameLiveThing thing);

    }
}
