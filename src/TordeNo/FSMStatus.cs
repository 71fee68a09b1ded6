/*
 * Top-level game states: initialize, three loading stages, menu, then playing.
 */
namespace TordeNo
{
    public enum FSMStatus
    {
        FSM_INITIALIZE,
        FSM_LOAD_P1,
        FSM_LOAD_P2,
        FSM_LOAD_END,

        FSM_MENU,
        FSM_PLAYING,

    }

 
}
