/*
 * Which in-game menu is open, if any: level end, game end, or pause.
 */
namespace TordeNo
{
    public enum IngameMenuStatus {None, EndLevelMenu,EndGameNormalMenu,EndGameArcadeMenu, PauseMenu}
}
