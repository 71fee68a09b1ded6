/*
 * Tests the screens reached from the main menu: trophies, choosing the animal, options, credits,
 * the link to the maker's games and the rate-us popup. They tap screen points, read private menu
 * state by reflection, and catch with printed what the game writes, because opening a link in this
 * build only prints "open" and the address. Cash is counted through InAppHelper.getRemainingCash,
 * and tests shift cashFree or cashSpent to reach an exact amount, then restore the old values.
 */
using System;
using System.Collections;
using System.Reflection;
using Microsoft.Xna.Framework.Media;
using TordeNo.Menu;
using Xunit;

namespace TordeNo.Tests
{
	public partial class GameJobs
	{
		[Fact]
		public void J13_trophiesScrollWithADragAndOneReachedInPlayPopsUpAndOpensTheNextOfItsChain()
		{
			mainMenu();
			game.tap(240, 436);
			Assert.IsType<MenuTrophies>(top());
			// yOffset is private, so it is read by reflection; a drag from y 500 up to y 300 must
			// leave it below zero.
			FieldInfo yOffset = typeof(MenuTrophies).GetField("yOffset", BindingFlags.NonPublic | BindingFlags.Instance);
			game.touch(240, 500, 2, 240, 300);
			Assert.True(game.onGame(() => (float)yOffset.GetValue(g.menuManager.getCurrentMenu())) < 0);

			// popupList is TrophyManager's private static list of trophy popups; its count shows
			// when a trophy is reached.
			IList popups = (IList)typeof(TrophyManager).GetField("popupList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			// Values kept for restoring at the end; trophyProgress is cloned so later changes do
			// not reach the copy.
			var (listed, shown, eaten, progress) = game.onGame(() => (TrophyManager.getAvailableTrophyList().Count, popups.Count, g.progress.eatenCoconuts, (float[])g.progress.trophyProgress.Clone()));
			game.onGame(() => { g.currentWorld = 0; g.currentLevel = 8; GTools.startLevelOrTipMenu(); });
			Assert.Equal(FSMStatus.FSM_PLAYING, game.onGame(() => g.status));
			// 998 eaten plus the one counted here makes 999 of 1000, so EatCoconuts1K stands at
			// 0.999 and no popup appears yet.
			game.onGame(() => { g.progress.eatenCoconuts = 998; TrophyManager.updateEatCoconutProgress(true); });
			Assert.Equal(0.999f, game.onGame(() => TrophyManager.getProgress(TrophyType.EatCoconuts1K)));
			Assert.Equal(shown, game.onGame(() => popups.Count));
			// The thousandth coconut reaches the trophy and queues one popup.
			game.onGame(() => TrophyManager.updateEatCoconutProgress(true));
			Assert.Equal(shown + 1, game.onGame(() => popups.Count));
			// A call with false queues no second popup.
			game.onGame(() => TrophyManager.updateEatCoconutProgress(false));
			Assert.Equal(shown + 1, game.onGame(() => popups.Count));
			// The timeout gives 7 seconds per queued popup plus 30 to spare: with 2 popups shown
			// before, 7 × 3 + 30 = 51.
			game.waitFor(() => popups.Count == 0, 7 * (shown + 1) + 30);	// each queued popup stays 7 s: 1 in, 5 shown, 1 out
			// Once its popup is gone, one more trophy is listed, the next of the reached trophy's
			// chain.
			Assert.Equal(listed + 1, game.onGame(() => TrophyManager.getAvailableTrophyList().Count));
			// Coconut count and trophy progress are put back.
			game.onGame(() => { g.progress.eatenCoconuts = eaten; g.progress.trophyProgress = progress; });
			mainMenu();
		}

		[Fact]
		public void J14_theCowIsFreeAnOtherAnimalCosts50OrOpensTheStore()
		{
			mainMenu();
			var (cashFree, cashSpent) = game.onGame(() => (g.cfg.cashFree, g.cfg.cashSpent));
			// cashFree moves by the gap to 49, so exactly 49 remain: with 60 remaining, it drops
			// by 11. gotPig false makes the pig a purchase.
			game.onGame(() => { g.cfg.gotPig = false; g.cfg.cashFree += 49 - InAppHelper.getRemainingCash(); });
			game.tap(240, 720);
			Assert.IsType<MenuSelectCharacter>(top());
			game.tap(325, 330);		// the pig, with 49 ⌂
			Assert.IsType<MenuPurchase>(top());
			// Too little cash opens the store and buys nothing.
			Assert.Equal((false, 49), game.onGame(() => (g.cfg.gotPig, InAppHelper.getRemainingCash())));
			// Back leaves the store, and one more free ankh makes 50, the price.
			game.onGame(() => { g.backPressed = true; g.cfg.cashFree++; });
			game.frames(2);
			game.tap(325, 330);		// with 50 ⌂
			Assert.IsType<MenuMain>(top());
			// Buying spends all 50, selects the pig and goes straight back to the main menu.
			Assert.Equal((true, PlayerType.Pig, 0), game.onGame(() => (g.cfg.gotPig, g.cfg.selectedAnimal, InAppHelper.getRemainingCash())));
			game.tap(240, 720);
			game.tap(325, 330);		// owned: chosen for nothing
			Assert.Equal((PlayerType.Pig, 0), game.onGame(() => (g.cfg.selectedAnimal, InAppHelper.getRemainingCash())));
			game.tap(240, 720);
			game.tap(155, 330);		// the cow
			Assert.IsType<MenuMain>(top());
			Assert.Equal(PlayerType.Cow, game.onGame(() => g.cfg.selectedAnimal));
			// The pig is taken away again and the cash is restored.
			game.onGame(() => { g.cfg.gotPig = false; g.cfg.cashFree = cashFree; g.cfg.cashSpent = cashSpent; });
		}

		[Fact]
		public void J16_optionsStepThroughTheirValuesAndAreKeptInTheSaveFile()
		{
			mainMenu();
			game.tap(375, 720);
			Assert.IsType<MenuOptions>(top());
			var before = game.onGame(() => (g.cfg.soundSetting, g.cfg.musicSetting, g.cfg.controlMethod));
			float[] volume = new float[4];
			// Four taps each on sound (y 190) and music (y 310) step through all four values and
			// back: from music 2 the steps are 3, 0, 1, 2.
			for (int i = 1; i <= 4; i++)
			{
				game.tap(240, 190);
				game.tap(240, 310);
				Assert.Equal(((before.soundSetting + i) % 4, (before.musicSetting + i) % 4), game.onGame(() => (g.cfg.soundSetting, g.cfg.musicSetting)));
				// MediaPlayer.Volume is stored at the music setting's index, so the four steps
				// fill all four slots once.
				volume[(before.musicSetting + i) % 4] = game.onGame(() => MediaPlayer.Volume);
			}
			// Music setting 0 is silent, and the volume rises with the setting up to at most 1.
			Assert.True(volume[0] == 0 && volume[1] < volume[2] && volume[2] < volume[3] && volume[3] <= 1);
			// y 550 switches the control method between Tap and Swipe.
			game.tap(240, 550);
			ControlMethod other = before.controlMethod == ControlMethod.Tap ? ControlMethod.Swipe : ControlMethod.Tap;
			Assert.Equal(other, game.onGame(() => g.cfg.controlMethod));
			// One more music step, so the values saved below differ from the starting ones.
			game.tap(240, 310);
			Assert.Equal((before.soundSetting, (before.musicSetting + 1) % 4, other), game.onGame(() =>
			{
				// The running objects are kept and put back after the load, so the round trip
				// through the file leaves play unchanged.
				var running = (g.cfg, g.stats, g.progress);
				GameStorage.saveData();
				// Only a new GameConfig is loaded, and only its three option values are compared.
				g.cfg = new GameConfig();
				GameStorage.loadData();
				var kept = (g.cfg.soundSetting, g.cfg.musicSetting, g.cfg.controlMethod);
				(g.cfg, g.stats, g.progress) = running;
				return kept;
			}));
			// Switching the control method again and three more music steps (1 + 3 = 4) bring all
			// three values back to where they started.
			game.tap(240, 550);
			game.tap(240, 310);
			game.tap(240, 310);
			game.tap(240, 310);
			Assert.Equal(before, game.onGame(() => (g.cfg.soundSetting, g.cfg.musicSetting, g.cfg.controlMethod)));
			mainMenu();
		}

		[Fact]
		public void J17_creditsOpenTheirLinksAndTheNinthTapOnTheUiArtistShowsTheDebugPage()
		{
			mainMenu();
			game.tap(375, 720);
			// In the options, y 430 opens the credits.
			game.tap(240, 430);
			Assert.IsType<MenuCredits>(top());
			// Each credit line at these heights must print the link it opens, followed by a
			// newline.
			foreach (var (y, link) in new[] { (345, "http://modeler-portfolio.example"), (445, "http://bitgem3d.com/"), (590, "http://incompetech.com") })
				Assert.Contains("open " + link + "\n", printed(() => game.tap(240, y)));
			// Eight taps on the UI artist's line at y 200 do not yet open the debug page, so
			// 350;470 still opens a credit link.
			for (int i = 0; i < 8; i++)
				game.tap(240, 200);
			Assert.Contains("open http://bitgem3d.com/", printed(() => game.tap(350, 470)));
			// A line is logged so that the log holds something to clear.
			game.onGame(() => g.log("something"));
			// The ninth tap opens the debug page, where 350;470 is CLEAR LOG and prints no link.
			game.tap(240, 200);
			Assert.DoesNotContain("open", printed(() => game.tap(350, 470)));		// CLEAR LOG of the debug page
			// After clearing, the log holds a single entry, ending in "Log cleared".
			Assert.EndsWith("Log cleared", Assert.Single(game.onGame(() => g.logText.ToArray())));
			mainMenu();
		}

		[Fact]
		public void J20_ourFreeGamesOpensTheMakersStorePage()
		{
			mainMenu();
			// y 561 opens the store's search for the maker's games, and the main menu stays on
			// top.
			Assert.Contains("open market://search?q=pub:", printed(() => game.tap(240, 561)));
			Assert.IsType<MenuMain>(top());
		}

		[Fact]
		public void J21_after20MinutesOfPlayRateUsIsOfferedOnceAndYesGives5AndOpensTheMarket()
		{
			mainMenu();
			var kept = game.onGame(() => (g.stats.minutesPlayed, g.cfg.askedToRateUs, g.cfg.ratedUs));
			// At 20 minutes, with rate-us never asked, the plain main menu still shows.
			game.onGame(() => { g.stats.minutesPlayed = 20; g.cfg.askedToRateUs = false; g.cfg.ratedUs = false; g.mainFSM.initMainMenu(); });
			noAd();
			Assert.IsType<MenuMain>(top());
			// At 21 minutes the rate-us popup appears.
			game.onGame(() => { g.stats.minutesPlayed = 21; g.mainFSM.initMainMenu(); });
			Assert.IsType<MenuPopups>(top());
			int cash = game.onGame(() => InAppHelper.getRemainingCash());
			// YES at 240;600 prints the store page of the game's own package.
			Assert.Contains("open market://details?id=" + g.androidPackageName + "\n", printed(() => game.tap(240, 600)));
			Assert.IsType<MenuMain>(top());
			// YES adds 5 to the remaining cash.
			Assert.Equal(cash + 5, game.onGame(() => InAppHelper.getRemainingCash()));
			// Called again, the menu shows no popup, because it is offered only once.
			game.onGame(() => g.mainFSM.initMainMenu());
			noAd();
			Assert.IsType<MenuMain>(top());
			// Minutes and both rate-us flags are put back.
			game.onGame(() => (g.stats.minutesPlayed, g.cfg.askedToRateUs, g.cfg.ratedUs) = kept);
		}
	}
}
