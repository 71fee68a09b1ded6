/*
 * Runs startup work in a fixed order. It sets the thread culture, reads the device identifier,
 * loads saved and network data and starts the network thread. It then creates the analytics
 * tracker and reports the start and the device model, and only after that flags that loading has
 * finished.
 */
using System.Text;
using Snippets;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Android.App;
using Android.Graphics;
using Android.OS;

using System.Threading;

using Android.Graphics;
using Android.Views;
using TordeNo.Networking;





namespace TordeNo
{
    static class PreInitialization
    {
       


        public static void preInitialize()
        {



            // The en-US culture keeps number formatting and parsing on this thread independent of
            // the device locale.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");

            initializeUniqueIdentifier();

            GameStorage.loadData();
            GameStorage.loadNetworkThreadData();

            // Ha d'anar despres de carregar el data

            NetThread.start();

            // The tracker gets callbacks to ask whether the app is exiting and to read the game
            // clock in milliseconds.
            g.googleTracker = new GoogleTracker(XNAMain.getGoogleTrackerID(), "duckman", Tools.getGameVersionString(true), isAppExiting, delegate() { return g.tordeNoTime.totalMilis; });
            // The identifier has to exist before this call, which is why
            // initializeUniqueIdentifier runs first.
            g.googleTracker.setUserID(g.anonymousUserId);
            g.googleTracker.trackStart();

            g.googleTracker.trackEvent("device", string.Format("{0} {1}", PlatformInfo.getPhoneManufacturer(), PlatformInfo.getPhoneModel()));

            g.loadPassed = true; // 2nd load finished
        }


        static void initializeUniqueIdentifier()
        {
            // Used for Google Analytics unique identifier
            // http://developer.android.com/reference/android/provider/Settings.System.html#ANDROID_ID

            g.anonymousUserId = Android.Provider.Settings.Secure.GetString(g.activity.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
            if (g.anonymousUserId == null)
            {
                // When the platform returns no Android ID, a fixed fallback string is used, so all
                // such devices report the same identifier.
                g.anonymousUserId = "1234567890abcdef";
            }
        }

        public static bool isAppExiting()
        {
            return g.exitMode;
        }
    }

}
