using Microsoft.Xna.Framework.Input;

namespace Snippets
{
    /// <summary>
    /// keyboard strokes storage
    /// </summary>
    public class Keyb
    {
        /// <summary>
        /// Two snapshots make it possible to detect press and release edges between frames.
        /// </summary>
        KeyboardState lastKeyboardState;
        KeyboardState currentKeyboardState;

        /// <summary>
        /// constructor
        /// </summary>
        public Keyb()
        {
            // Both start from the same state so no edge is reported on the first update.
            this.lastKeyboardState = Keyboard.GetState();
            this.currentKeyboardState = Keyboard.GetState();
        }

        /// <summary>
        /// update keyboard keys
        /// </summary>
        public void update()
        {
            // Must be called exactly once per frame; calling it twice loses edges from the frame
            // in between.
            this.lastKeyboardState = this.currentKeyboardState;
            this.currentKeyboardState = Keyboard.GetState();
        }

        /// <summary>
        /// keyboard pressing something
        /// </summary>
        public bool isKeyDown(Keys key)
        {
            return this.currentKeyboardState.IsKeyDown(key);
        }

        /// <summary>
        /// keyboard pressed down event (edge)
        /// </summary>
        public bool isKeyPressed(Keys key)
        {
            // True only on the frame the key goes from up to down.
            if (!this.currentKeyboardState.IsKeyDown(key))
                return false;

            if (!this.lastKeyboardState.IsKeyDown(key))
                return true;

            return false;
        }

        /// <summary>
        /// keyboard button released event (edge)
        /// </summary>
        public bool isKeyReleased(Keys key)
        {
            // True only on the frame the key goes from down to up.
            if (this.currentKeyboardState.IsKeyDown(key))
                return false;

            if (this.lastKeyboardState.IsKeyDown(key))
                return true;

            return false;
        }

        /// <summary>
        /// get keys that are currently pressed
        /// </summary>
        public Keys[] getPressedKeys()
        {
            return this.currentKeyboardState.GetPressedKeys();
        }
    }
}
