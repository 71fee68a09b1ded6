/*
 * Drives the running game through its menus by tapping screen points, and runs code on the game's
 * side through game.onGame, then checks which menu is on top, the game's state and the save files.
 * Most tests begin and end with mainMenu, so each one starts from the main menu with no unfinished
 * game saved. Tests put back the settings, cash and progress they change before they end, so later
 * tests see the game's values as they were. xml compares objects by their serialized form, which
 * lets a saved and reloaded object be checked field by field in one comparison.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Xunit;

namespace TordeNo.Tests
{
	public partial class GameJobs
	{
		object top()
		{
			// The menu now shown; tests compare its type with Assert.IsType.
			return game.onGame(() => g.menuManager.getCurrentMenu());
		}

		/// <summary>The main menu with no saved game, the game's own interstitial (shown on entering it) closed.</summary>
		void mainMenu()
		{
			noAd();
			// Erasing the tombstone first means PLAY on this menu starts anew instead of offering
			// the saved game, which J11 relies on.
			game.onGame(() => { GameStorage.eraseTombstone(); g.mainFSM.initMainMenu(false); });
		}

		[Fact]
		public void J02_mainMenuButtonsOpenTheirScreens()
		{
			// Each tuple is a button's screen point and the menu it must open: PLAY at 240;186,
			// ARCADE, trophies, options at 375;720 and the animal choice at 240;720. mainMenu runs
			// before every tap, so each button is tried from a fresh main menu, and once more
			// after the loop.
			foreach (var (x, y, menu) in new (int, int, Type)[] { (240, 186, typeof(Menu.MenuWorld)), (240, 311, typeof(Menu.MenuArcade)),
				(240, 436, typeof(Menu.MenuTrophies)), (375, 720, typeof(Menu.MenuOptions)), (240, 720, typeof(Menu.MenuSelectCharacter)) })
			{
				mainMenu();
				game.tap(x, y);
				Assert.IsType(menu, top());
			}
			mainMenu();
		}

		[Fact]
		public void J03_aFreshSaveOpensOnlyWorld1Level1AndLockedLevelsDoNotStart()
		{
			mainMenu();
			game.tap(240, 186);
			game.tap(330, 197);		// world 2: locked, its levels all locked
			Assert.IsType<Menu.MenuLevel>(top());
			// Even a locked world's level menu opens, and it sets currentWorld to 1.
			Assert.Equal(1, game.onGame(() => g.currentWorld));
			// Level 1 of the locked world: MenuLevel stays on top, so a locked level does not
			// start.
			game.tap(150, 216);
			Assert.IsType<Menu.MenuLevel>(top());
			// Back is raised on the game's side, and two frames let the game act on it and return
			// to the world menu.
			game.onGame(() => g.backPressed = true);
			game.frames(2);
			game.tap(150, 197);		// world 1
			Assert.Equal(0, game.onGame(() => g.currentWorld));
			game.tap(330, 216);		// level 2: locked, nothing happens
			Assert.IsType<Menu.MenuLevel>(top());
			game.tap(150, 216);		// level 1: its tip card
			Assert.IsType<Menu.MenuPopups>(top());
			// currentLevel 0 shows that the tip card is level 1's.
			Assert.Equal(0, game.onGame(() => g.currentLevel));
			mainMenu();
		}

		[Fact]
		public void J04_eachTipCardShowsAndOkStartsItsLevel()
		{
			// Zero-based world;level pairs: world 1's first eight levels, world 2 level 10 and
			// world 4 level 2, each of which must show a tip card.
			foreach (var (world, level) in new[] { (0, 0), (0, 1), (0, 2), (0, 3), (0, 4), (0, 5), (0, 6), (0, 7), (1, 9), (3, 1) })
			{
				mainMenu();
				game.onGame(() => { g.currentWorld = world; g.currentLevel = level; GTools.startLevelOrTipMenu(); });
				Assert.IsType<Menu.MenuPopups>(top());
				game.frames(2);
				// OK sits at y 616 on world 1 level 1's card and at 666 on all the others.
				game.tap(240, world == 0 && level == 0 ? 616 : 666);
				Assert.Equal(FSMStatus.FSM_PLAYING, game.onGame(() => g.status));
				// Every level starts with 2 lives.
				Assert.Equal((world, level, 2), game.onGame(() => (g.currentWorld, g.currentLevel, g.interPartida.lives)));
			}
			mainMenu();
		}

		/// <summary>The saved form of o, less what the game sets anew each frame (the time since the life began runs on while
		/// paused; a powerup's scale is set when it is drawn) and unused walk paths (null comes back empty).</summary>
		static string xml(object o)
		{
			StringWriter w = new StringWriter();
			new XmlSerializer(o.GetType()).Serialize(w, o);
			// Each match, with the whitespace before it, is a timeSinceLiveStart or scale element
			// holding plain text (\2 makes the closing tag repeat the opening name), or an empty
			// walkPath. For example, "  <scale>1.5</scale>" is removed whole, while every other
			// element stays.
			return Regex.Replace(w.ToString(), @"\s*(<(timeSinceLiveStart|scale)>[^<]*</\2>|<walkPath />)", "");
		}

		[Fact]
		public void J11_menuFromPauseSavesTheGameAndYesResumesItPaused()
		{
			mainMenu();
			// Level index 8 starts with no tip card, so two frames later the pause button can be
			// tapped.
			game.onGame(() => { g.currentWorld = 0; g.currentLevel = 8; GTools.startLevelOrTipMenu(); });
			game.frames(2);
			game.tap(32, 112);		// the pause button
			Assert.Equal(IngameMenuStatus.PauseMenu, game.onGame(() => g.partida.ingameMenuStatus));
			game.tap(240, 494);		// MENU
			noAd();
			// Snapshot taken once MENU has saved the game; after resuming, the partida, player and
			// level must serialize exactly the same.
			string[] saved = game.onGame(() => new[] { xml(g.partida), xml(g.player), xml(g.level) });
			Assert.IsType<Menu.MenuMain>(top());
			// tombstone.kml holds the unfinished game, so the main menu's PLAY offers to resume
			// it.
			Assert.True(File.Exists(GameFixture.saveFile("tombstone.kml")));
			game.tap(240, 186);		// PLAY
			Assert.IsType<Menu.MenuPopups>(top());
			game.tap(240, 566);		// YES
			// The resumed game is paused, at world 0 level 8.
			Assert.Equal((FSMStatus.FSM_PLAYING, true, 0, 8), game.onGame(() => (g.status, g.pauseMode, g.currentWorld, g.currentLevel)));
			Assert.Equal(saved, game.onGame(() => new[] { xml(g.partida), xml(g.player), xml(g.level) }));
			// Resuming removes the tombstone file.
			Assert.False(File.Exists(GameFixture.saveFile("tombstone.kml")));
			mainMenu();
		}

		[Fact]
		public void J11_leavingTheAppWhilePlayingSavesTheGamePausedButNotAtTheLevelsEndAndComingBackDropsIt()
		{
			mainMenu();
			// All the steps run in one onGame call, so nothing else acts between the deactivate
			// and activate calls.
			bool[] saved = game.onGame(() =>
			{
				g.currentWorld = 0; g.currentLevel = 8; GTools.startLevelOrTipMenu();
				g.mainFSM.OnDeactivated();
				// Deactivating mid-level must both save a tombstone and pause.
				bool whilePlaying = GameStorage.isTombstoneAvailable() && g.pauseMode;
				g.mainFSM.OnActivated();
				// Activating again drops the tombstone.
				bool back = GameStorage.isTombstoneAvailable();
				// With the end-of-level menu status, deactivating must save nothing.
				g.partida.ingameMenuStatus = IngameMenuStatus.EndLevelMenu;
				g.mainFSM.OnDeactivated();
				bool atTheEnd = GameStorage.isTombstoneAvailable();
				g.mainFSM.OnActivated();
				return new[] { whilePlaying, back, atTheEnd };
			});
			Assert.Equal(new[] { true, false, false }, saved);
			mainMenu();
		}

		[Fact]
		public void J12_settingsCashAndProgressSavedComeBackAtTheNextStart()
		{
			string[][] r = game.onGame(() =>
			{
				// The live objects are kept so they can be put back, and old keeps the three
				// values about to change.
				GameConfig cfg = g.cfg; Stats stats = g.stats; GameProgress progress = g.progress;
				(int, int, int) old = (cfg.soundSetting, cfg.cashSpent, progress.beatenLevels);
				cfg.soundSetting = 1; cfg.cashSpent = 3; progress.levelBeated(0, 0);
				string[] saved = { xml(cfg), xml(stats), xml(progress) };
				// After the save, fresh objects are put in place, so loadData must fill them from
				// the file for the comparison to pass.
				g.mainFSM.saveGameStatus();
				g.cfg = new GameConfig(); g.stats = new Stats(); g.progress = new GameProgress();
				GameStorage.loadData();
				string[] loaded = { xml(g.cfg), xml(g.stats), xml(g.progress) };
				// a damaged file: the start goes on with the settings it has and the progress of a new player
				File.WriteAllBytes(GameFixture.saveFile("commonData.kml"), new byte[100]);
				// Known settings are put back before the damaged load, so it can be checked that
				// they are kept.
				g.cfg = cfg;
				GameStorage.loadData();
				string[] damaged = { xml(g.cfg), xml(g.progress) };
				// The original objects and values return, so later tests see the game unchanged.
				g.cfg = cfg; g.stats = stats; g.progress = progress;
				(cfg.soundSetting, cfg.cashSpent, progress.beatenLevels) = old;
				return new[] { saved, loaded, damaged };
			});
			Assert.Equal(r[0], r[1]);
			// After the damaged load, the settings equal the saved ones and the progress equals a
			// new GameProgress.
			Assert.Equal(new[] { r[0][0], xml(new GameProgress()) }, r[2]);
		}

		[Fact]
		public void Z25_backOnTheMainMenuWithNoAdReadySavesAndEndsTheGame()
		{
			mainMenu();
			string file = GameFixture.saveFile("commonData.kml");
			// The file is deleted first, so finding it afterwards proves that leaving saved it.
			File.Delete(file);
			// With noAdvertsPurchased set, Back on the main menu goes straight to ending the game.
			game.onGame(() => { g.cfg.noAdvertsPurchased = true; g.backPressed = true; });
			// Join returns false if the game thread is still running after 30 seconds.
			Assert.True(game.gameThread.Join(TimeSpan.FromSeconds(30)), "the game did not end");
			Assert.True(File.Exists(file));
		}
	}
}
