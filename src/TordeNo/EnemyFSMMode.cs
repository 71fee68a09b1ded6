/*
 * Lists enemy state machine modes, from chasing and scattering to dying, respawning and egg
 * laying.
 */
namespace TordeNo
{
    public enum EnemyFSMMode
    {
        None,
        ChaseMode,
        SightChaseMode,
        ScatterMode,
        PanicMode,
        DyingMode,
        DeadMode,
        RespawnMode,
        RandomMode,
        FollowPathMode,
        LayEggModeDown,
        LayEggModeUp
    }
}
