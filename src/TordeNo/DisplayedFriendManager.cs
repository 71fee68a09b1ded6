/*
 * Shows one friend's face and score at the right edge of the GUI, sliding in, staying, and sliding
 * out when a different friend should be shown. render() calls update() every frame, so it alone
 * drives the animation. update() steps a four-state machine timed in seconds by currentStatusTime
 * and asks computeCurrentlyShownUser() for the friend to show. render() then places the face from
 * the current state and timer. restart() drops the current friend so the next update() picks one
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Snippets;
using Snippets.Facebook;

namespace TordeNo
{
    public static class DisplayedFriendManager
    {
        /// <summary>
        /// Friend being animated; null when none has been picked or no friend list is available.
        /// </summary>
        static FacebookUserData displayedUser = null;
        /// <summary>
        /// Cycle is Ended, Entering, Staying, Quitting, then Ended again; Entering and Quitting
        /// each last one second.
        /// </summary>
        enum Status
        {
            Entering,
            Staying,
            Quitting,
            Ended,
        };
        static Status status;
        /// <summary>
        /// Seconds spent in the current state, reset to 0 on each change; during Entering and
        /// Quitting it is the 0..1 fraction of the slide.
        /// </summary>
        static float currentStatusTime = 0;
        static StringBuilder scoreSB = new StringBuilder(16);
        /// <summary>
        /// Set after the first exception in update(), so at most one crash report is sent;
        /// restart() does not clear it.
        /// </summary>
        static bool submittedUpdateError = false;

        public static void restart()
        {
            displayedUser = null;
            status = Status.Ended;
            currentStatusTime = 0;
        }

        /// <summary>
        /// width is both the slide distance and the panel width in GUI units; x is replaced in
        /// every case that draws.
        /// </summary>
        public static void render()
        {
            int x = -1;
            int y = 90;
            int width = 90;

            update();

            if (displayedUser == null)
                return;

            // Nothing is drawn until the face texture exists; meanwhile Entering holds its timer
            // at 0.
            if (g.facebook.getTexture(displayedUser) == null)
                return;

            switch (status)
            {
            case Status.Ended: return;
            // Example: guiWidth 800 and timer 0.5 give x = 800 - 45 = 755; the slide ends at 710,
            // the Staying position.
            case Status.Entering: x = g.guiWidth - (int)(currentStatusTime * width); break;
            case Status.Staying: x = g.guiWidth - width; break;
            // Mirror of Entering: timer 0 starts at guiWidth - 90 and timer 1 reaches guiWidth,
            // fully off the right edge.
            case Status.Quitting: x = g.guiWidth - (int)((1 - currentStatusTime) * width); break;
            }

            // Stored friend scores are divided by 1000 to match interPartida.score, the same
            // scaling used when choosing the friend.
            int thisscore = (int)(displayedUser.score / 1000);

            if (displayedUser == g.facebook.getCurrentUser())
                thisscore = g.interPartida.score;

            scoreSB.Clear().ConcatFormat("{0}", thisscore);

            GTools.renderFacebookFace(x, y, displayedUser, 80);

            g.ingameFont.setScale(1);

            // Scores of seven or more digits are squeezed to 85% width; the setScale(1) above
            // resets this each frame.
            if (thisscore > 999999)
                g.ingameFont.setScale(0.85f, 1);

            // x + 40 is the middle of the 80-unit face, and y + 84 puts the text just under it.
            g.ingameFont.print(g.guiSpriteBatch, x + 40, y + 84, scoreSB, PrintFlags.Bottom | PrintFlags.CenterHorizontally | PrintFlags.Outline);

        }

        /// <summary>
        /// Returns the lowest-scoring friend still at or above the game score. Example: scaled
        /// scores 500, 300, 100 and game score 250 keep 500, then 300, and stop at 100, giving 300.
        /// If no friend is ahead, it returns the current user.
        /// </summary>
        private static FacebookUserData computeCurrentlyShownUser()
        {
            int i;
            FacebookUserData bestOption = null;

            List<FacebookUserData> list = g.facebook.getFriendList();

            if (list == null)
                return null;

            // assume descending order along the score
            for (i = 0; i < list.Count(); i++)
            {
                if (list[i] != g.facebook.getCurrentUser())
                {
                    // The break is only right if the list really is sorted by descending score.
                    if (list[i].score / 1000 < g.interPartida.score)
                        break;

                    bestOption = list[i];
                }
            }

            if (bestOption == null)
            {
                return g.facebook.getCurrentUser();
            }

            return bestOption;
        }

        private static void update()
        {
            // Frame time is added before the state check, so the first frame in a new state
            // already counts.
            currentStatusTime += g.tordeNoTime.secondsThisFrame;


            try
            {
                switch (status)
                {
                case Status.Ended:
                    // When no friend list exists, the state stays Ended and the choice is retried
                    // next frame.
                    displayedUser = computeCurrentlyShownUser();

                    if (displayedUser != null)
                    {
                        status = Status.Entering;
                        currentStatusTime = 0;
                    }

                    break;
                case Status.Entering:
                    if (displayedUser != null && displayedUser.tex == null)
                    {
                        // just freeze the animation until the texture is loaded
                        currentStatusTime = 0;
                    }

                    if (currentStatusTime >= 1)
                    {
                        status = Status.Staying;
                        currentStatusTime = 0;
                    }
                    break;
                case Status.Staying:
                    // Choosing again every frame lets a rising game score trigger Quitting; the
                    // old friend slides out, and Ended then picks the new one.
                    FacebookUserData newUserToDisplay = computeCurrentlyShownUser();

                    if (newUserToDisplay != displayedUser)
                    {
                        status = Status.Quitting;
                        currentStatusTime = 0;
                    }

                    break;
                case Status.Quitting:
                    if (currentStatusTime >= 1)
                    {
                        status = Status.Ended;
                        currentStatusTime = 0;
                    }
                    break;
                }
            }
            catch(Exception e)
            {
                // Later exceptions are swallowed without a report, and the state stays as it was.
                if (!submittedUpdateError)
                {
                    submittedUpdateError = true;
                    CrashReportHelper.reportUnhandledException(e, "ERROR A DISPLAYED FRIEND MANAGER");
                }
            }
        }
    }
}
