/*
 * Runs the app's startup in stages. preInitialize first reads the device id, then loads stored
 * data, starts the network thread, creates the usage tracker and sets loadPassed. initialize
 * reloads own-ad data, builds the banner and interstitial advert managers, starts object loading
 * and creates the GameClass. loadP1 counts the session, records the first installed version and
 * GPU details, and creates the in-app wrapper if allowed. The tracker must exist before loadP1,
 * which sends events through it.
 */
using OpenTK.Graphics.ES20;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;
using Com.AdBuddiz.Sdk;
using TordeNo.Networking;
using TordeNo.Gui;

namespace TordeNo
{
	internal static class Initialization
	{		
		public static void preInitialize()
		{
			// The id must be read before the tracker is created, because setUserID uses it below.
			initializeUniqueIdentifier();
			GameStorage.loadData();
			
			GameStorage.loadNetworkThreadData();
			NetThread.start();
			
			// The tracker gets callbacks rather than values, so it can check on exit mode and read
			// the game clock later.
			g.googleTracker = new GoogleTracker(XNAMain.getGoogleTrackerID(), g.appGenericName, Tools.getGameVersionString(true), new GoogleTracker.CheckExitAppFunc(isAppExiting), new GoogleTracker.GetTimeInMilisFunc(() => { return g.tordeNoTime.totalMilis; }));
			g.googleTracker.setUserID(g.anonymousUserId);
			g.googleTracker.trackStart();
			
			g.googleTracker.trackEvent("device", string.Format("{0} {1}", PlatformInfo.getPhoneManufacturer(), PlatformInfo.getPhoneModel()));
			
			g.loadPassed = true;
		}
		
		static GoogleTracker.GetTimeInMilisFunc br;
		
		static void initializeAdverts()
		{
			string adString = "e2FkZ31jYS1hcHAtcHViLTY1MDc2NTc5NjI0OTAxODcvMTI1ODY4MDU1MFxue2FkNn1wYVxue2FkT3JkZXJ9Zyw2XG4=";

			g.cfg.adCfg.setDefaultAdvertString(B64.dec(adString, true));
			g.dorrarenAdvertManager = new AdvertManager3(ref g.cfg.adCfg);
			
			Vector2 adSize = GTools.guiToScreen(new Vector2(480, 80));
			adSize = new Vector2(480, 80);
			g.dorrarenAdvertManager.setAdvertPosition(new Rectangle(0, 0, (int)(adSize.X), (int)(adSize.Y)));
			
			Android.Gms.Ads.AdSize admobSize = Android.Gms.Ads.AdSize.Banner;
			// Phones get Banner; tablets narrower than 800 px get FullBanner, and wider ones get
			// Leaderboard.
			if (AndroidTools.isTablet(g.activity) == true) {
				if (g.screenWidth < 800) {
					admobSize = Android.Gms.Ads.AdSize.FullBanner;
				} else {
					admobSize = Android.Gms.Ads.AdSize.Leaderboard;
				}
			}

			g.dorrarenAdvertManager.registerAdvertType(new AdMobManager(B64.dec("Y2EtYXBwLXB1Yi02NTA3NjU3OTYyNDkwMTg3LzEyNTg2ODA1NTA=", false), admobSize, true));
			g.dorrarenAdvertManager.registerAdvertType(new DorrarenAdsManager("pa", g.cfg.country));

			if (g.dorrarenAdvertManager != null) {
				// The configured advert string is applied immediately rather than deferred.
				g.dorrarenAdvertManager.setAdvertConfiguration(g.cfg.adCfg.getAdvertString(), SetAdConf.SetConfigurationImmediately);
			}
		}
		
		static void initializeInterstitials()
		{
			g.cfg.intAdCfg.setDefaultAdvertString("{intOrder}b\n");
			g.intAdManager = new IntAdManager(ref g.cfg.intAdCfg);
			g.intAdManager.registerAdvertType(new OwnAdsIntManager());
			g.intAdManager.registerAdvertType(new AdBuddizManager());
			if (g.intAdManager != null) {
				g.intAdManager.setTimeBetweenAds(120);
				g.intAdManager.setAdvertConfiguration(g.cfg.intAdCfg.getAdvertString());
				// Passing noAdvertsPurchased lets the manager take the purchased ad removal into
				// account from the first update.
				g.intAdManager.update(g.tordeNoTime, g.cfg.noAdvertsPurchased);
			}
		}
		
		public static bool isAppExiting()
		{
			return g.exitMode;
		}

		static void initializeUniqueIdentifier()
		{
			g.anonymousUserId = Android.Provider.Settings.Secure.GetString(g.activity.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
			// A fixed fallback id is used when the platform returns no Android id.
			if (g.anonymousUserId == null) {
				g.anonymousUserId = "1234567890abcdef";
			}
		}
					
		public static void initialize()
		{
			g.ownAds.reloadOwnAdInformation(g.gameID, g.cfg.country);
			initializeAdverts();
			initializeInterstitials();
			
			ThreadLoading.firstLoadObject();
			g.game = new GameClass();			
		}
		
		public static void loadP1()
		{
			g.cfg.sessions++;
			// −1 marks "unset", so the first installed version is recorded only once, on the first
			// session.
			if (g.cfg.firstInstalledVersion == -1) {
				g.cfg.firstInstalledVersion = XNAMain.gameVersion;
			}
			
			g.isFaultyMali = AndroidTools.checkFaultyMaliShaders();
				
			g.googleTracker.trackEvent("gpu", PlatformInfo.getGPU());
			string customGpu = string.Format("{1} - {2} - {0}", Android.OS.Build.Fingerprint, PlatformInfo.getGPU(), AndroidTools.maliRevision);
			g.googleTracker.trackEvent("gpu2", customGpu);
			
	
			InAppHelper.initialize();
			  			  
			// Any previous wrapper is closed before a new one is made. The product list is
			// registered before initialize, which is also given the error and status callbacks.
			if (g.cfg.allowInApp == true) {
				if (g.inAppManager != null) {
					g.inAppManager.close();
				}
				g.inAppManager = new InAppWrapper();
				InAppHelper.initializePurchasableItems();
				g.inAppManager.initialize(InAppHelper.inAppErrorCallback, InAppHelper.inAppStatusChanged, g.cfg.iapLogErrors, g.cfg.iapLogAll);
			}
		}		
	}
	
	internal class AssetInstance
	{
	
	}
}
