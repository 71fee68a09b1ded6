/*
 * Returns a speed as a float, the flag asking for the turn speed.
 */
namespace TordeNo
{
    public interface ISpeedControl
    {
        float getSpeed(bool turnSpeed);
    }
}
