/*
 * Messages the game can send: a player death or an enemy death.
 */
namespace TordeNo
{
    public enum GameMessage
    {
        PlayerDead,
        EnemyDie
    }


}
