/*
 * Numbers the kinds of objects a level can hold, from the player start and enemies to floor
 * markers, arrows and freeze; Unknown is -1 and the rest run 0 to 18.
 */
namespace TordeNo
{
    public enum GameObjectEnum
    {
        Unknown = -1,
        PlayerStart = 0,
        Coin1 = 1,
        Zombie = 2,
        WhiteGhost = 3,
        PinkCoconut = 4,
        StaticCamera = 5,
        Dragon = 6,
        Orc = 7,
        Werewolf = 8,
        RedGhost = 9,

        SaloonDoor = 10,
        FloorNoEnemyAllowed = 11,
        FloorNoPlayerAllowed = 12,
        ArrowRight = 13,
        ArrowLeft = 14,
        ArrowUp = 15,
        ArrowDown = 16,
        Freeze = 17,

        InfinitePinkCoconut = 18
    }
}
