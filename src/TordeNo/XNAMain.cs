/*
 * Hosts the game loop and hands nearly all work to the shared MainFSM in g. The constructor fills
 * the globals in g and builds MainFSM with an exit callback; the lifecycle overrides then forward
 * to it, with Initialize running before LoadContent, which stores the device and content manager
 * in g first. Update and Draw wrap the real work in a try block that reports a crash at most twice
 * and then exits. Each frame's time is clamped before use, and a device reset is only flagged by
 * its event and handled at the start of the next draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace TordeNo
{
    public class XNAMain : Microsoft.Xna.Framework.Game
    {
        public const int gameVersion = 3;
        public static XNAMain instance;
        /// <summary>
        /// Shared by Update and Draw, so at most two crash reports are sent in all.
        /// </summary>
        int sentCrashCount = 0;
        public int activations = 0;
        bool deviceResetFlag = false;


        public XNAMain()
        {
            instance = this;
            // Set first, so getCrashAppString reports a status from the very start.
            g.status = FSMStatus.FSM_INITIALIZE;
            Initialization.preInitialize();
            g.graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            g.graphics.PreferMultiSampling = false;
            g.graphics.SupportedOrientations = DisplayOrientation.Portrait;
            g.graphics.DeviceReset += new EventHandler<EventArgs>(OnDeviceReset);
            g.graphics.IsFullScreen = true;
            // With fixed steps off, frame lengths vary, so Update2 and Draw2 clamp elapsed time
            // themselves.
            this.IsFixedTimeStep = false;
            this.TargetElapsedTime = TimeSpan.FromSeconds(0.033333333333333333);

            // The exit path runs OnExiting with null args before Exit, so deactivation, music stop
            // and in-app cleanup happen first.
            MainFSM.ExitFunction exitFunction = () =>
            {
                XNAMain.instance.OnExiting(this, null);
                XNAMain.instance.Exit();
            };
            g.mainFSM = new MainFSM(exitFunction);
        }

        protected override void Initialize()
        {
            // Runs before base.Initialize, which in XNA goes on to call LoadContent.
            g.mainFSM.Initialize();
            base.Initialize();
        }

        protected override void LoadContent()
        {
            g.GraphicsDevice = GraphicsDevice;
            g.Content = this.Content;
            g.mainFSM.LoadContent();
        }

        protected override void UnloadContent()
        {
            g.mainFSM.UnloadContent();
        }

        private void OnDeviceReset(Object sender, EventArgs e)
        {
            deviceResetFlag = true;
        }

        protected override void OnActivated(Object sender, EventArgs args)
        {
            activations++;
            g.mainFSM.OnActivated();
            base.OnActivated(sender, args);
        }

        protected override void OnDeactivated(Object sender, EventArgs args)
        {
            g.mainFSM.OnDeactivated();
            base.OnDeactivated(sender, args);
        }

        protected override void OnExiting(Object sender, ExitingEventArgs args)
        {
            // Calls OnDeactivated first, so MainFSM is told of deactivation before being told of
            // the exit.
            this.OnDeactivated(sender, args);
            Music.stopSong();
            g.inAppManager.close();
            g.mainFSM.OnExiting();
            base.OnExiting(sender, args);
        }

        private void extraCrashReport(Snippets.KMLWriter kml)
        {
            kml.writeProperty("id", g.anonymousUserId);
        }

        protected override void Update(GameTime gameTime)
        {
            try
            {
                Update2(gameTime);
            }
            catch (Exception ee)
            {
                // After any exception the game exits, whether or not a report was sent.
                if (sentCrashCount < 2)
                {
                    Snippets.CrashReportHelper.reportUnhandledException(ee, "", extraCrashReport);
                    sentCrashCount++;
                }
                g.mainFSM.Exit();
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            try
            {
                Draw2(gameTime);
            }
            catch (Exception ee)
            {
                if (sentCrashCount < 2)
                {
                    Snippets.CrashReportHelper.reportUnhandledException(ee, "", extraCrashReport);
                    sentCrashCount++;
                }
                g.mainFSM.Exit();
            }
        }

        private void Update2(GameTime gameTime)
        {
            g.tordeNoTime.getDataFromTimespans(gameTime.ElapsedGameTime, gameTime.TotalGameTime, true);
            // A long frame, say 120 ms after a stall, advances the game by only 50 ms, keeping
            // milliseconds and seconds in step.
            if (g.tordeNoTime.milisThisFrame > 50)
            {
                g.tordeNoTime.milisThisFrame = 50;
                g.tordeNoTime.secondsThisFrame = 0.05f;
            }

            g.mainFSM.Update(g.tordeNoTime);
            base.Update(gameTime);
        }

        private void Draw2(GameTime gameTime)
        {
            // The reset is handled before clearing or drawing anything.
            if (deviceResetFlag)
            {
                deviceResetFlag = false;
                g.mainFSM.OnDeviceReset();
            }
            GraphicsDevice.Clear(Color.Black);
            g.tordeNoTime.getDataFromTimespans(gameTime.ElapsedGameTime, gameTime.TotalGameTime, false);
            // Drawing allows up to 100 ms, so a 250 ms frame counts as 0.1 seconds.
            if (g.tordeNoTime.milisThisFrame > 100)
            {
                g.tordeNoTime.milisThisFrame = 100;
                g.tordeNoTime.secondsThisFrame = 0.1f;
            }
            // Frames of 1 ms or less skip MainFSM drawing, but base.Draw still runs.
            if (g.tordeNoTime.secondsThisFrame > 0.001f)
            {
                g.mainFSM.Draw(g.tordeNoTime);
            }
            base.Draw(gameTime);
        }

        public static Microsoft.Xna.Framework.Game getGameComponent()
        {
            return instance;
        }

        public static string getGoogleTrackerID()
        {
            return "UA-00000000-0";
        }

        public static string getCrashAppString()
        {
            // Builds the status, world and level text added to crash reports, e.g. the current FSM
            // state followed by the world and level numbers.
            return string.Format("status: {0} {1} {2} ", g.status, g.currentWorld, g.currentLevel);
        }


    }
}
