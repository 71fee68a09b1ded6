/*
 * Marks objects that expose a parameterless update method to call.
 */
namespace TordeNo
{
    interface IUpdatable
    {
        void update();
    }
 
}
