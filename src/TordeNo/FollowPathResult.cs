/*
 * Outcomes of following a path: fine, no path, turned around, arrived.
 */
namespace TordeNo
{
    public enum FollowPathResult
    {
        OK,NoPath,TurnAround,ReachedDestination
    }

 

 
}
