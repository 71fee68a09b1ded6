/*
 * Drives the running game through the in-app store, the social sign-in, the interstitials, the
 * banner, the level-end mission, the hello reply, crash reporting and analytics, and checks each
 * through menu tap areas, game state and the server log. Private fields are reached by reflection.
 * A test usually starts from mainMenu and noAd and ends back at mainMenu. Tests that change
 * progress, the exit function or sign-in save the old values first and put them back at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Snippets;
using TordeNo.Gui;
using Xamarin.InAppBilling;
using Xunit;

namespace TordeNo.Tests
{
	/// <summary>Fails in Update, then in Draw, then in Update again: one failure a frame.</summary>
	class Crasher : DrawableGameComponent
	{
		public int crashes;
		public Crasher(Game game) : base(game) {}
		public override void Update(GameTime t) { if (crashes % 2 == 0 && crashes < 3) throw new Exception("crash test " + ++crashes); }
		public override void Draw(GameTime t) { if (crashes == 1) throw new Exception("crash test " + ++crashes); }
	}

	public partial class GameJobs
	{
		/// <summary>
		/// GetField returns null if a private name changes, and GetValue on it then throws
		/// NullReferenceException.
		/// </summary>
		static readonly FieldInfo tapAreaList = typeof(MenuGenerator).GetField("optionList", BindingFlags.NonPublic | BindingFlags.Static);
		static readonly FieldInfo lastAdTime = typeof(IntAdManagerBase).GetField("lastDisplayTime", BindingFlags.NonPublic | BindingFlags.Instance);
		static readonly FieldInfo banner = typeof(AdvertManager3Base).GetField("currentAdvertManager", BindingFlags.NonPublic | BindingFlags.Instance);

		/// <summary>The ids of the tap areas the last frame placed (what the screen offers).</summary>
		string[] tapAreas()
		{
			// Cast<object> keeps this independent of the list's element type, and each element's
			// public "id" field is read by reflection.
			return game.onGame(() => ((System.Collections.IList)tapAreaList.GetValue(null)).Cast<object>()
				.Select(o => (string)o.GetType().GetField("id").GetValue(o)).ToArray());
		}

		/// <summary>What the game printed (the stand-ins' output) while a ran.</summary>
		static string printed(Action a)
		{
			TextWriter old = Console.Out;
			StringWriter w = new StringWriter();
			// TextWriter.Synchronized serializes the writes into the StringWriter. The finally
			// block restores the console even when an assertion inside a throws.
			Console.SetOut(TextWriter.Synchronized(w));
			try { a(); }
			finally { Console.SetOut(old); }
			return w.ToString();
		}

		/// <summary>The player's NO, THANKS on the game's own interstitial (shown on level ends, retries and menus), if one shows.</summary>
		void noAd()
		{
			// The two frames give a pending interstitial time to appear. If none shows, nothing is
			// tapped.
			game.frames(2);
			if (game.onGame(() => g.ownAdsControl != null))
				game.tap(240, 716);
		}

		void levelEnds()
		{
			// Making the eaten count equal to the level's total is what ends the level. The wait
			// then holds until the end-level menu is up.
			game.onGame(() => g.partida.eatenCoconuts = g.level.nCoconuts);
			game.waitFor(() => g.partida.ingameMenuStatus == IngameMenuStatus.EndLevelMenu);
		}

		[Fact]
		public void J15_storeShowsEachFamilysFirstUnboughtIdAndOnlyAPaidPurchaseGrants()
		{
			// Product ids are the tap-area ids that contain a dot, which the Where filters below
			// rely on.
			string[] rows = { "removeads.0", "cash50.0", "cash110.0", "cash175.0", "cash250.0", "cash500.0", "cash1000.0" };
			mainMenu();
			noAd();
			game.tap(425, 135);		// the no-ads badge
			Assert.IsType<Menu.MenuPurchase>(top());
			Assert.Equal(rows, tapAreas().Where(id => id.Contains('.')));
			int cash = game.onGame(() => InAppHelper.getRemainingCash());
			game.tap(240, 152);		// REMOVE ADS: the unpaid store cancels it
			game.waitFor(() => game.serverLog().Contains("ec=tryPurchase ea=removeads.0"));
			game.frames(3);
			// A cancelled purchase changes neither the no-ads flag nor the cash.
			Assert.Equal((false, cash), game.onGame(() => (g.cfg.noAdvertsPurchased, InAppHelper.getRemainingCash())));

			game.onGame(() =>
			{
				InAppBillingServiceConnection.addTestPurchase("removeads.0");
				InAppBillingServiceConnection.addTestPurchase("cash50.0");
				g.inAppManager.refreshPurchasedItems();
			});
			game.frames(3);
			Assert.Equal((true, cash + 50), game.onGame(() => (g.cfg.noAdvertsPurchased, InAppHelper.getRemainingCash())));
			// Bought removeads drops out and cash50.0 becomes cash50.1, so the list is cash50.1
			// followed by rows from cash110.0 on.
			Assert.Equal(new[] { "cash50.1" }.Concat(rows.Skip(2)), tapAreas().Where(id => id.Contains('.')));
			game.touch(240, 500, 2, 240, 300);		// a drag up scrolls the list
			Assert.True(game.onGame(() => (float)typeof(Menu.MenuPurchase).GetField("yOffset", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(top())) < 0);
			mainMenu();
			// Pushing lastDisplayTime far back makes an interstitial due, so its absence below
			// comes from the purchase and not from the time limit.
			game.onGame(() => { lastAdTime.SetValue(g.intAdManager, -99999999); g.mainFSM.initMainMenu(true); });
			game.frames(3);
			Assert.DoesNotContain("noAds", tapAreas());
			Assert.Equal(((object)null, false), game.onGame(() => (banner.GetValue(g.dorrarenAdvertManager), g.ownAdsControl != null)));

			// Consuming everything and refreshing undoes the grants so later tests see the
			// original cash.
			game.onGame(() => { g.inAppManager.__DEBUG__consumeAllPurchases(); g.inAppManager.refreshPurchasedItems(); });
			Assert.Equal((false, cash), game.onGame(() => (g.cfg.noAdvertsPurchased, InAppHelper.getRemainingCash())));
			mainMenu();
		}

		[Fact]
		public void J18_facebookIconSignsInGivesFiveOnceShowsFriendsAndLogoutSignsOut()
		{
			mainMenu();
			noAd();
			int cash = game.onGame(() => InAppHelper.getRemainingCash());
			game.tap(240, 311);		// ARCADE
			Assert.Contains("loginFacebook", tapAreas());
			game.tap(240, 537);		// the Facebook icon
			game.waitFor(() => g.facebook.getFriendList() != null);
			// The first sign-in gives 5 cash and stores the id "1".
			Assert.Equal((true, "1", cash + 5), game.onGame(() => (g.facebook.isAuthenticated(), g.cfg.facebookId, InAppHelper.getRemainingCash())));
			Assert.Equal(new[] { "1" }, game.onGame(() => g.facebook.getFriendList().Select(f => f.id).ToArray()));
			// The texture is awaited twice so that a photo loaded after reloadTextures is checked
			// as well.
			var friend = game.onGame(() => g.facebook.getFriendList()[0]);	// the photo, as the menus draw it, and again after reloadTextures
			game.waitFor(() => g.facebook.getTexture(friend) != null);
			game.onGame(() => g.facebook.reloadTextures());
			game.waitFor(() => g.facebook.getTexture(friend) != null);
			Assert.DoesNotContain("loginFacebook", tapAreas());
			game.waitFor(() => game.serverLog().Contains("ec=facebook ea=login"));

			game.onGame(() => g.backPressed = true);
			game.frames(2);
			game.tap(375, 720);		// options
			game.tap(240, 586);		// LOGOUT FACEBOOK
			Assert.Equal((false, cash + 5), game.onGame(() => (g.facebook.isAuthenticated(), InAppHelper.getRemainingCash())));
			mainMenu();
			game.tap(240, 311);
			// A second sign-in after logout leaves the cash at cash + 5.
			game.tap(240, 537);		// again: no second gift
			game.frames(3);
			Assert.Equal((true, cash + 5), game.onGame(() => (g.facebook.isAuthenticated(), InAppHelper.getRemainingCash())));
			game.onGame(() => g.facebook.logout());
			mainMenu();
		}

		[Fact]
		public void J19_aFirstBeatenLevelAndAnArcadeRecordPostTheScoreAndShareShowsShared()
		{
			(int best, int beaten) = game.onGame(() => (g.progress.bestArcadeScore, g.progress.beatenLevels));
			// The score and beaten count are saved here and restored at the end.
			mainMenu();
			noAd();
			string said = printed(() =>
			{
				game.onGame(() => g.facebook.authenticate());
				game.frames(3);
				game.onGame(() => { g.progress.beatenLevels = 24; g.currentWorld = 2; g.currentLevel = 5; GTools.startLevelOrTipMenu(); });
				levelEnds();
				noAd();
				mainMenu();
				game.tap(240, 311);		// ARCADE
				game.tap(300, 696);		// START
				game.waitFor(() => g.facebook.getCurrentUser().tex != null);	// the player's face, from the stand-in
				// A score 100 above the record, no lives and a dead player lead to the arcade end
				// menu with a new record.
				game.onGame(() => { g.interPartida.score = g.progress.bestArcadeScore + 100; g.interPartida.lives = 0; g.player.status = PlayerFSM.Dead; });
				game.waitFor(() => g.partida.ingameMenuStatus == IngameMenuStatus.EndGameArcadeMenu);
				game.frames(2);
				Assert.Contains("facebookShare", tapAreas());
				game.tap(240, 330);		// share
			});
			// Two score posts are expected, one for the first-beaten level and one for the arcade
			// record.
			Assert.Equal(2, said.Split('\n').Count(l => l.StartsWith("facebook: posted me/scores score=")));
			// By now bestArcadeScore holds the new record, so the feed message must quote it.
			Assert.Matches("facebook: posted me/feed message=Hello, this is [a-z]+. I just beat my record with " + game.onGame(() => g.progress.bestArcadeScore) + " points! link=http", said);
			Assert.DoesNotContain("facebookShare", tapAreas());		// SHARED! in its place
			game.onGame(() => { g.facebook.logout(); (g.progress.bestArcadeScore, g.progress.beatenLevels) = (best, beaten); });
			mainMenu();
		}

		[Fact]
		public void J22_ownInterstitialsShowOnMenuLevelEndAndRetryAtMost120sApartAndTheExitAdReachesExit()
		{
			Action adDue = () => game.onGame(() => lastAdTime.SetValue(g.intAdManager, -99999999));
			// adAfter makes an ad due, runs a, waits for the interstitial and checks its three tap
			// areas. It then taps NO, THANKS and asserts the ad is gone.
			Action<Action> adAfter = a =>
			{
				adDue();
				a();
				game.waitFor(() => g.ownAdsControl != null);
				game.frames(2);
				Assert.Equal(new[] { "try", "moreGames", "back" }, tapAreas().Distinct());
				game.tap(240, 716);		// NO, THANKS
				Assert.Null(game.onGame(() => g.ownAdsControl));
			};
			int beaten = game.onGame(() => g.progress.beatenLevels);
			mainMenu();
			noAd();
			adAfter(() => game.onGame(() => g.mainFSM.initMainMenu(true)));
			adAfter(() => { game.onGame(() => { g.currentWorld = 1; g.currentLevel = 3; GTools.startLevelOrTipMenu(); }); levelEnds(); });
			// No adDue runs before this tap, so the ad shown at level end is still recent and
			// blocks a new one.
			game.tap(240, 236);		// NEXT LEVEL: not again within 120 s
			Assert.Equal((4, false), game.onGame(() => (g.currentLevel, g.ownAdsControl != null)));
			game.tap(32, 112);		// pause
			adAfter(() => game.tap(240, 350));		// RETRY
			Assert.Equal((FSMStatus.FSM_PLAYING, 4), game.onGame(() => (g.status, g.currentLevel)));

			mainMenu();
			int exits = 0;
			MainFSM.ExitFunction exit = game.onGame(() => g.mainFSM.Exit);
			// Exit is swapped for a counter so the exit ad's EXIT button can be counted without
			// ending the process.
			game.onGame(() => { g.mainFSM.Exit = () => exits++; g.backPressed = true; });
			game.frames(3);
			Assert.Contains("exit", tapAreas());
			game.tap(240, 716);		// EXIT
			Assert.Equal(1, exits);
			// A second back press, with the original Exit restored afterwards, leaves no
			// interstitial open.
			game.onGame(() => { g.backPressed = true; });
			game.frames(2);
			game.onGame(() => { g.mainFSM.Exit = exit; g.progress.beatenLevels = beaten; });
			Assert.Null(game.onGame(() => g.ownAdsControl));
			mainMenu();
		}

		[Fact]
		public void J23_theBannerTurnsFromAdMobToTheGamesOwnAdServer()
		{
			List<string> providers = new List<string>();
			// The joined provider ids must contain "g,6", which means the change to the second
			// provider was reported.
			EventHandler<AdvertProviderChangedEventArgs> changed = (sender, e) => providers.Add(e.providerID);
			mainMenu();
			noAd();
			// Only log text after this length is searched, so ad requests from earlier tests don't
			// count.
			int heard = game.serverLog().Length;
			game.onGame(() => g.dorrarenAdvertManager.OnAdvertProviderChanged += changed);
			game.waitFor(() => string.Join(",", providers).Contains("g,6"), 40);
			game.onGame(() => g.dorrarenAdvertManager.OnAdvertProviderChanged -= changed);
			game.waitFor(() => game.serverLog().Substring(heard).Contains("ad request ?aid=pa"));
		}

		[Fact]
		public void J24_giftizStaysHiddenAndWorld1Level2CallsMissionComplete()
		{
			int beaten = game.onGame(() => g.progress.beatenLevels);
			mainMenu();
			noAd();
			game.frames(2);
			Assert.DoesNotContain("giftizClick", tapAreas());
			string said = printed(() =>
			{
				// This level first shows a tip card, which is why OK is tapped before the level
				// ends.
				game.onGame(() => { g.currentWorld = 0; g.currentLevel = 1; GTools.startLevelOrTipMenu(); });
				game.frames(2);
				game.tap(240, 666);		// OK on the tip card
				levelEnds();
			});
			Assert.Contains("giftiz: mission complete", said);
			noAd();
			game.onGame(() => g.progress.beatenLevels = beaten);
			mainMenu();
		}

		[Fact]
		public void J26_theHelloReplysOnlineIdIsKept()
		{
			game.waitFor(() => game.serverLog().Contains("answer id="));
			string log = game.serverLog();
			Assert.Contains("hello.php HELLO: gameID=13 version=3", log);
			// Text between "answer id=" and the next newline is parsed, so a reply line "answer
			// id=42" gives 42.
			int id = int.Parse(log.Split("answer id=")[1].Split('\n')[0]);
			game.waitFor(() => g.cfg.onlineID == id);		// what the debug page shows (J17)
		}

		[Fact]
		public void J27_updateAndDrawCrashesSendAtMostTwoReportsAndTheReferrerIsReported()
		{
			int exits = 0, heard = game.serverLog().Length;
			Crasher crasher = null;
			MainFSM.ExitFunction exit = game.onGame(() => g.mainFSM.Exit);
			// Each crash calls the counting Exit, so exits must reach 3 while only two reports
			// arrive.
			game.onGame(() => { g.mainFSM.Exit = () => exits++; XNAMain.instance.Components.Add(crasher = new Crasher(XNAMain.instance)); });
			game.waitFor(() => crasher.crashes == 3);
			game.onGame(() =>
			{
				XNAMain.instance.Components.Remove(crasher);
				g.mainFSM.Exit = exit;
				// Feeding the receiver a plain INSTALL_REFERRER intent with no extras gives the
				// NO_REFERRER_SET report awaited below.
				new ReferrerCatcher().OnReceive(g.activity, new Android.Content.Intent("com.android.vending.INSTALL_REFERRER"));
			});
			game.waitFor(() => game.serverLog().Substring(heard).Contains("msg=referrer NO_REFERRER_SET , User " + g.anonymousUserId));
			string log = game.serverLog().Substring(heard);
			Assert.Equal(3, exits);
			Assert.Equal((true, true, false), (log.Contains("crash test 1"), log.Contains("crash test 2"), log.Contains("crash test 3")));
		}

		[Fact]
		public void J28_startDeviceAndMenuEventsReachTheAnalyticsStandIn()
		{
			mainMenu();
			noAd();
			game.tap(240, 561);		// OUR FREE GAMES
			// Waiting for the menu event also ensures the earlier start and device events are
			// already logged.
			game.waitFor(() => game.serverLog().Contains("ec=mainMenu ea=moreGames"));
			string log = game.serverLog();
			Assert.Contains("ec=app ea=start", log);
			Assert.Contains("ec=device ea=", log);
			mainMenu();
		}
	}
}
