/*
 * Names the platforms the game knows, from Windows Phone to Android and PSM.
 */
namespace Snippets
{
    public enum GamePlatformEnum { WindowsPhone, Windows, WindowsRT, IPhone, Android, PSM }

 
}
