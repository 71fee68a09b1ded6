/*
 * Lists the player input methods: tapping, swiping or the keyboard.
 */
namespace TordeNo
{
    public enum ControlMethod
    {
        Tap, Swipe, Keyboard
    }

}
