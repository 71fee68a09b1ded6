/*
 * Turns touch input into the per-tick control flags the game reads: left, right, down, jump and
 * action, plus the held continuousAction. live clears the one-shot flags, then either replays
 * recorded controls or reads touches. Touches go through handleWP7Touch and processTouch, which
 * press the on-screen buttons and feed the left half of the screen to the shared virtual pad.
 * Afterward, action is derived from the moment continuousAction turns on, and the result is
 * recorded for replay unless a replay is running.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using System.Linq;
using Snippets;
using Android.Views;

using Android.App;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Android.Content.PM;
using Android.Graphics;

using Xamarin.InAppBilling;
using Android.Content;

using GooglePlayServices;




namespace TordeNo
{
    class PlayerControl
    {
        public bool down;
        public bool left;
        public bool right;
        public bool jump;
        public bool action;

        /// <summary>
        /// True while the action button is held; action is the one-tick edge of this.
        /// </summary>
        public bool continuousAction;

        /// <summary>
        /// Set by releaseJump and releaseDown, these stop handleKeyboard from reporting the key
        /// again until it is let go.
        /// </summary>
        public bool lockJump;
        public bool lockDown;

        public float accelerometerNormalizedXAxis;



        void handleWP7Accelerometer()
        {

        }
        void handleWP7Touch()
        {
            TouchCollection arrayTouchState = GestureManager.getTouchState();

            // With no touch panel, the pad is released and no button is pressed this tick.
            if (!arrayTouchState.IsConnected)
            {
                g.virtualPad.noTap(g.tordeNoTime);
                return;
            }

            // Reset before the loop, so it is true only while some touch is on the action button
            // this tick.
            continuousAction = false;

            foreach (TouchLocation touchState in arrayTouchState)
            {
                if (touchState.State == TouchLocationState.Pressed || touchState.State==TouchLocationState.Moved)
                {
                    bool firstTap = (touchState.State == TouchLocationState.Pressed);

                    Vector2 guiPos = GestureManager.screenPositionToGUI(touchState.Position);

                    processTouch(guiPos, firstTap);

                }
            }

            // Extra checking. Maybe we lost some message relative to physic botton

            if (!g.virtualPad.informationIsUpToDate(g.tordeNoTime))
            {
                // No touch reached setTap in this millisecond, so the pad is released instead of
                // keeping a stale position.
                g.virtualPad.noTap(g.tordeNoTime);
            }

            if (g.cfg.controlMethod == ControlMethod.InScreenControls)
            {
                // Only the sign of the horizontal axis is used, so any deflection presses left or
                // right fully.
                Vector2 vaxis = g.virtualPad.getAxis();

                if (vaxis.X < 0)
                    left = true;

                if (vaxis.X > 0)
                    right = true;
            }

        }

        private void processTouch(Vector2 touchPosition, bool firstPress)
        {

            // Action and jump respond to held or moving touches. Grab (down) responds only to a
            // new press, so a finger resting there does not keep grabbing.
            if (g.game.getActionButtonPlace().Contains((int)touchPosition.X, (int)touchPosition.Y))
            {
                continuousAction = true;
            }

            if (g.game.getJumpButtonPlace().Contains((int)touchPosition.X, (int)touchPosition.Y))
            {
                jump = true;
            }

            if (firstPress)
            {
                if (g.game.getGrabButtonPlace().Contains((int)touchPosition.X, (int)touchPosition.Y))
                {
                    down = true;
                }
            }

            if (g.cfg.controlMethod == ControlMethod.InScreenControls)
            {
                // Touches on the left half of the GUI drive the floating pad.
                if (touchPosition.X < g.guiWidth / 2)
                {
                    g.virtualPad.setTap(g.tordeNoTime, touchPosition);
                }
            }
        }
        void handleKeyboard()
        {
            KeyboardState key = Keyboard.GetState();


            continuousAction = key.IsKeyDown(Keys.Up);
            left = key.IsKeyDown(Keys.Left);
            right = key.IsKeyDown(Keys.Right);


            // Jump follows the Z key unless locked. The lock clears once Z is released, and jump
            // stays false for that tick.
            if (!lockJump && key.IsKeyDown(Keys.Z))
            {
                jump = true;
            }

            if (lockJump)
            {
                if (!key.IsKeyDown(Keys.Z))
                {
                    lockJump = false;
                }
                jump = false;
            }


            // Down follows the Down key unless locked; releasing Down clears both the lock and the
            // flag.
            if (!lockDown && key.IsKeyDown(Keys.Down))
            {
                down = true;
            }


            if (!key.IsKeyDown(Keys.Down))
            {
                if (lockDown)
                {
                    lockDown = false;
                }
                down = false;
            }
                        

            // The keyboard direction is mirrored into the axis as -1, 0 or 1, and right wins when
            // both are held.
            accelerometerNormalizedXAxis = 0;

            if (left) accelerometerNormalizedXAxis = -1;
            if (right) accelerometerNormalizedXAxis = 1;



        }
        public void live()
        {
            // Captured before touches are read, so the action edge can be found below.
            bool previousContinuous = continuousAction;

            left = right = down = false;    // Nomes existeixen pics
            jump = action = false;          // Idem

            // During a replay, recorded controls replace live input, except while paused.
            if (!g.pauseMode && ReplayHelper.isReplayModeActive())
            {
                // Check for repetition
                ReplayHelper.reproduceControls();
                return;
            }


            handleWP7Touch();


            // Unpress issue
            if (continuousAction && !previousContinuous)
            {
                // First press in continuous action issue 
                action = true;
            }

            // Live input is recorded only when no replay is running.
            if (!ReplayHelper.isReplayModeActive())
            {
                ReplayHelper.registerControls();
            }

            
        }


        /// <summary>
        /// Clears jump and holds it off until the jump key is let go in handleKeyboard.
        /// </summary>
        public void releaseJump()
        {
            jump = false;
            lockJump = true;
        }

        public void releaseDown()
        {
            down = false;
            lockDown = true;
        }


    }
}
