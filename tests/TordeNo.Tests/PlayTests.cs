/*
 * Play tests that start levels from code, move the animal by touches or by direct calls on the
 * game's side, and check lives, score, enemy modes, the in-game menus and arcade runs. playStart
 * starts a level as the level menu would. playEatAll, playWaitMenu and playDieWithNoLivesLeft
 * stand for eating the rest of a level, waiting for an in-game menu and losing the last life.
 * Tests set fields such as lives, score, cashSpent or levelsPlayed directly to reach a case
 * quickly, and restore the values they changed before returning to the main menu.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using TordeNo.Menu;
using Xunit;

namespace TordeNo.Tests
{
	// Playing (J05-J10). The levels used: world 1 level 9 and world 2 level 1 are 10x10 rooms with the start at
	// 1;1, coconuts at 4;1 8;1 1;4 8;4 4;8, a pink coconut at 1;8 and a ghost (world 2: a werewolf) at 8;8.
	public partial class GameJobs
	{
		/// <summary>
		/// particle is ParticleManager's private static array, read by reflection; walkSmoke counts
		/// its slots in use that hold walk smoke, so a new puff raises the count.
		/// </summary>
		static readonly System.Reflection.FieldInfo particles = typeof(ParticleManager).GetField("particle", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
		static int walkSmoke() => ((Particle[])particles.GetValue(null)).Count(p => p.used && p.type == ParticleType.WalkSmoke);

		// A level started as the level menu starts it.
		void playStart(int world, int level)
		{
			noAd();
			// The type is set to Normal so the level runs as a normal game whatever ran before it.
			game.onGame(() => { g.mainFSM.initMainMenu(false); g.interPartida.type = PartidaType.Normal; g.currentWorld = world; g.currentLevel = level; GTools.startLevelOrTipMenu(); });
			game.frames(2);
		}

		// The player picks up every coconut left, as Collisions does when it walks over them.
		void playEatAll()
		{
			// Only visible money objects whose pick returns true are hidden, so one already eaten
			// is skipped.
			game.onGame(() => { foreach (GameObject o in g.level.objectList) if (o is MoneyObject && o.visible && ((IPickable)o).pick(g.player)) o.visible = false; });
		}

		void playWaitMenu(IngameMenuStatus status)
		{
			game.waitFor(() => g.partida.ingameMenuStatus == status);
			noAd();
		}

		void playDieWithNoLivesLeft()
		{
			// With lives at 0, this death leads to a game-over menu, which the callers then wait
			// for.
			game.onGame(() => { g.interPartida.lives = 0; g.player.die(); });
		}

		[Fact]
		public void J05_swipesSteerTheAnimalEatingCoconutsAndThePinkOneUntilEveryCoconutEndsTheLevel()
		{
			ControlMethod method = game.onGame(() => g.cfg.controlMethod);
			// The player's control method is kept above and set back at the end.
			game.onGame(() => g.cfg.controlMethod = ControlMethod.Swipe);
			playStart(0, 8);
			int score = game.onGame(() => g.interPartida.score);	// normal mode keeps the score from level to level
			// World 1 level 9 counts five coconuts; the pink one is not among them.
			Assert.Equal(5, game.onGame(() => g.level.nCoconuts));
			// the floor's far edges, at 64, lie at their stored heights
			Assert.Equal(game.onGame(() => (FloorManager.height[64 + 10 * 65], FloorManager.height[64 * 66])), game.onGame(() => (FloorManager.getHeightAt(64, 10), FloorManager.getHeightAt(64, 64))));
			// down the left wall over a coconut (+5) to the pink coconut (+25), which scares the ghost; then right, up, left
			foreach ((float fromX, float fromY, float toX, float toY, int x, int z) in new[] { (240f, 300f, 240f, 500f, 1, 8), (140f, 400f, 340f, 400f, 8, 8), (240f, 500f, 240f, 300f, 8, 1), (340f, 400f, 140f, 400f, 1, 1) })
			{
				// Each tuple is a drag between two screen points and the cell where that walk
				// ends: down to 1;8, right to 8;8, up to 8;1, left back to 1;1. The four sides of
				// the room pass all five coconuts.
				game.touch(fromX, fromY, 2, toX, toY);
				if (x == 1 && z == 8)
				{
					// a slow frame (50 ms) that takes the walk from before its puff at 95% over the loop's end still puffs there
					game.waitFor(() => g.player.anim.isType(Anim.Walk));
					// The smoke count before and after one render shows whether that 50 ms frame
					// puffed.
					Assert.True(game.onGame(() => { int used = walkSmoke(); g.player.anim.setTime(0.94f); g.tordeNoTime.secondsThisFrame = 0.05f; g.player.render(); return walkSmoke() > used; }));
				}
				// A walk ends when the animal stops or when the level ends, since the last coconut
				// can end it mid-walk.
				game.waitFor(() => g.player.currentDirection == Direction4Ways.None || g.partida.endLevel);
				if (x == 1 && z == 8)
				{
					Assert.Equal((1, 8, score + 30), game.onGame(() => (g.player.position.cellX, g.player.position.cellZ, g.interPartida.score)));
					// enemyList[0] is the room's one ghost, and the pink coconut has put it in
					// PanicMode.
					Assert.Equal(EnemyFSMMode.PanicMode, game.onGame(() => ((FSMTypeEnemy)g.level.enemyList[0]).enemyMode));
				}
			}
			playWaitMenu(IngameMenuStatus.EndLevelMenu);
			// All five coconuts at 5 each plus 25 for the pink one make the 50 checked next; a
			// ghost caught on the way adds 100, which % 100 removes (150 % 100 = 50).
			Assert.Equal(5, game.onGame(() => g.partida.eatenCoconuts));
			Assert.Equal(50, game.onGame(() => g.interPartida.score - score) % 100);	// +100 if the ghost was caught on the way
			game.onGame(() => { g.cfg.controlMethod = method; g.mainFSM.initMainMenu(false); });
		}

		[Fact]
		public void J05_inTapModeAFingerHeldOnARegionOfTheScreenTurnsTheAnimalThatWay()
		{
			ControlMethod method = game.onGame(() => g.cfg.controlMethod);
			game.onGame(() => g.cfg.controlMethod = ControlMethod.Tap);
			playStart(0, 8);
			// halfSecond is the number of frames run in 500 ms, so each touch below lasts about
			// half a second whatever the frame rate.
			int halfSecond = game.onGame(() => g.nFrames);
			System.Threading.Thread.Sleep(500);
			halfSecond = game.onGame(() => g.nFrames) - halfSecond;
			// the screen below the top band is cut by its diagonals: bottom, right, top band, left
			foreach ((float x, float y, Direction4Ways way) in new[] { (240f, 780f, Direction4Ways.Down), (470f, 440f, Direction4Ways.Right), (240f, 40f, Direction4Ways.Up), (10f, 440f, Direction4Ways.Left) })
			{
				// Points near the middle of each region: the bottom at 240;780, right at 470;440,
				// the top band at 240;40 and left at 10;440. Each must set the animal's direction.
				game.touch(x, y, halfSecond);
				Assert.Equal(way, game.onGame(() => g.player.direction));
			}
			game.onGame(() => { g.cfg.controlMethod = method; g.mainFSM.initMainMenu(false); });
		}

		[Fact]
		public void J05_anEnemyTouchingThePlayerCostsALifeWithARespawnThereButAfterThePinkCoconutTheEnemyIsEaten()
		{
			playStart(0, 8);
			int score = game.onGame(() => g.interPartida.score);
			FSMTypeEnemy ghost = game.onGame(() => (FSMTypeEnemy)g.level.enemyList[0]);
			// The ghost must be back in ScatterMode, able to kill, before the contact.
			game.waitFor(() => ghost.enemyMode == EnemyFSMMode.ScatterMode);
			// The ghost is put on the player's position at cell 4;5, so they touch at once.
			game.onGame(() => { g.player.position.setPosition(new Vector3(4.5f, 0, 5.5f)); ghost.position = g.player.position; });
			game.waitFor(() => g.interPartida.lives == 1);
			// Lives go from 2 to 1; the player waits at 4;5, where it died, and the ghost is back
			// at its start, 8;8.
			Assert.Equal((4, 5, PlayerFSM.Waiting, 8, 8), game.onGame(() => (g.player.position.cellX, g.player.position.cellZ, g.player.status, ghost.position.cellX, ghost.position.cellZ)));

			// frozen enemies neither kill nor get eaten
			game.waitFor(() => ghost.enemyMode == EnemyFSMMode.ScatterMode);
			// A Freeze powerup with time left, and the ghost placed on the player.
			game.onGame(() => { g.partida.powerUpType = GameObjectEnum.Freeze; g.partida.powerUpTimeLeft = 1; ghost.position = g.player.position; });
			game.frames(3);
			// Three frames later lives, hp and the ghost's mode are unchanged.
			Assert.Equal((1, 1f, EnemyFSMMode.ScatterMode), game.onGame(() => (g.interPartida.lives, g.player.hp, ghost.enemyMode)));

			// The freeze ends and the ghost goes home so it touches nothing yet; picking the
			// level's powerups then gives 25 and panics the ghost, as the next check shows.
			game.onGame(() => { g.partida.powerUpTimeLeft = 0; ghost.position = ghost.initialPosition; foreach (GameObject o in g.level.objectList) if (o is GenericPowerup) ((IPickable)o).pick(g.player); });
			game.frames(2);
			Assert.Equal((EnemyFSMMode.PanicMode, false, 25), game.onGame(() => (ghost.enemyMode, ghost.canKillPlayer(), g.interPartida.score - score)));
			game.onGame(() => ghost.position = g.player.position);
			game.frames(2);
			// Touched in panic, the ghost dies, giving 100 more (125 in all), and the player's hp
			// is untouched.
			Assert.Equal((EnemyFSMMode.DyingMode, 125, 1f), game.onGame(() => (ghost.enemyMode, g.interPartida.score - score, g.player.hp)));
			game.onGame(() => g.mainFSM.initMainMenu(false));
		}

		[Fact]
		public void J05_coinsADragonLaysAddToTheLevelsCountButScoreNothing()
		{
			// World 4 level 1, whose dragon lays a coin; the wait below lasts until the coin makes
			// six to eat.
			playStart(3, 0);
			int score = game.onGame(() => g.interPartida.score);
			game.waitFor(() => g.level.nCoconuts == 6);
			// Enemies are stopped so that no further coin is laid and nothing touches the player.
			game.onGame(() => g.dontMoveEnemies = true);
			// The first five objects are the coconuts: 5 × 5 = 25 points, and the level goes on.
			game.onGame(() => { for (int i = 0; i < 5; i++) ((IPickable)g.level.objectList[i]).pick(g.player); });
			game.frames(3);
			Assert.Equal((5, 25, false), game.onGame(() => (g.partida.eatenCoconuts, g.interPartida.score - score, g.partida.endLevel)));
			game.onGame(() => ((IPickable)g.level.objectList[6]).pick(g.player));	// laid after the 5 coconuts and the pink one
			game.frames(3);
			// The coin counts as the sixth eaten and ends the level, adding no points.
			Assert.Equal((6, 25, true), game.onGame(() => (g.partida.eatenCoconuts, g.interPartida.score - score, g.partida.endLevel)));
			game.onGame(() => { g.dontMoveEnemies = false; g.mainFSM.initMainMenu(false); });
		}

		[Fact]
		public void J06_pauseButtonAndBackOpenContinueRetryAndMenuAndATapBesideThemDoesNothing()
		{
			playStart(0, 8);
			game.tap(32, 112);	// the pause button, top left under the banner
			Assert.Equal((IngameMenuStatus.PauseMenu, true), game.onGame(() => (g.partida.ingameMenuStatus, g.pauseMode)));
			// A tap at 240;700, away from the menu's buttons, changes nothing over five frames.
			game.tap(240, 700);
			game.frames(5);
			Assert.Equal((IngameMenuStatus.PauseMenu, true, FSMStatus.FSM_PLAYING), game.onGame(() => (g.partida.ingameMenuStatus, g.pauseMode, g.status)));
			game.tap(240, 204);	// CONTINUE
			Assert.Equal((IngameMenuStatus.None, false), game.onGame(() => (g.partida.ingameMenuStatus, g.pauseMode)));

			// One coconut is eaten so RETRY can be seen to reset eatenCoconuts to 0.
			game.onGame(() => ((IPickable)g.level.objectList[0]).pick(g.player));
			// Back opens the same pause menu as the button.
			game.onGame(() => g.backPressed = true);
			game.frames(2);
			game.tap(240, 348);	// RETRY: the level starts again
			noAd();
			Assert.Equal((FSMStatus.FSM_PLAYING, IngameMenuStatus.None, 0, false), game.onGame(() => (g.status, g.partida.ingameMenuStatus, g.partida.eatenCoconuts, g.pauseMode)));

			game.onGame(() => g.backPressed = true);
			game.frames(2);
			game.tap(240, 492);	// MENU: back to the main menu, keeping the unfinished level
			noAd();
			Assert.IsType<MenuMain>(game.onGame(() => g.menuManager.getCurrentMenu()));
			// The unfinished level is kept as a tombstone, erased next so that later tests start
			// without it.
			Assert.True(game.onGame(() => GameStorage.isTombstoneAvailable()));
			game.onGame(() => GameStorage.eraseTombstone());
		}

		[Fact]
		public void J07_theEndOfLevelMenuGoesToTheNextLevelAndWorldWhichBeatingALevelOpens()
		{
			int beaten = game.onGame(() => g.progress.beatenLevels);
			// The beaten-level count is kept and set to 7 for a known start; beating world 1's
			// last two levels must then open the next level and then the next world.
			game.onGame(() => g.progress.beatenLevels = 7);
			playStart(0, 8);
			playEatAll();
			playWaitMenu(IngameMenuStatus.EndLevelMenu);
			Assert.False(game.onGame(() => g.progress.isLevelLocked(0, 9)));
			game.tap(240, 234);	// NEXT LEVEL
			noAd();
			Assert.Equal((FSMStatus.FSM_PLAYING, IngameMenuStatus.None, 0, 9), game.onGame(() => (g.status, g.partida.ingameMenuStatus, g.currentWorld, g.currentLevel)));

			playEatAll();
			playWaitMenu(IngameMenuStatus.EndLevelMenu);
			Assert.False(game.onGame(() => g.progress.isLevelLocked(1, 0)));
			// After a world's last level (index 9) the same button is NEXT WORLD.
			game.tap(240, 234);	// NEXT WORLD
			noAd();
			Assert.Equal((FSMStatus.FSM_PLAYING, IngameMenuStatus.None, 1, 0), game.onGame(() => (g.status, g.partida.ingameMenuStatus, g.currentWorld, g.currentLevel)));

			playEatAll();
			playWaitMenu(IngameMenuStatus.EndLevelMenu);
			game.tap(240, 482);	// MENU: a finished level leaves nothing to resume
			noAd();
			Assert.Equal(FSMStatus.FSM_MENU, game.onGame(() => g.status));
			// A finished level saves no tombstone.
			Assert.False(game.onGame(() => GameStorage.isTombstoneAvailable()));
			game.onGame(() => g.progress.beatenLevels = beaten);
		}

		[Fact]
		public void J08_gameOverContinueSpendsOneAnkhForLivesAndWithoutAnkhsOpensTheStore()
		{
			int spent = game.onGame(() => g.cfg.cashSpent);
			playStart(0, 8);
			// cashSpent grows by the remaining cash less one, so exactly one ankh is left: with 5
			// remaining it grows by 4.
			game.onGame(() => g.cfg.cashSpent += InAppHelper.getRemainingCash() - 1);
			playDieWithNoLivesLeft();
			playWaitMenu(IngameMenuStatus.EndGameNormalMenu);
			game.tap(240, 224);	// CONTINUE : 1⌂
			// The continue spends that ankh, gives 2 lives again and resumes play, the player
			// waiting.
			Assert.Equal((0, 2, IngameMenuStatus.None, PlayerFSM.Waiting), game.onGame(() => (InAppHelper.getRemainingCash(), g.interPartida.lives, g.partida.ingameMenuStatus, g.player.status)));

			playDieWithNoLivesLeft();
			playWaitMenu(IngameMenuStatus.EndGameNormalMenu);
			game.tap(240, 224);
			// With no ankh left, the same tap opens the store.
			Assert.IsType<MenuPurchase>(game.onGame(() => g.menuManager.getCurrentMenu()));
			// Going to the store saves the unfinished game and sets directStartTombstone.
			Assert.True(game.onGame(() => GameStorage.isTombstoneAvailable() && g.directStartTombstone));
			game.onGame(() => { g.directStartTombstone = false; GameStorage.eraseTombstone(); g.cfg.cashSpent = spent; g.mainFSM.initMainMenu(false); });
		}

		[Fact]
		public void J09_arcadeStartPlaysRandomLevelsOfWorld2OnAndChoosesANewOneAfterEachClearedLevelUntilAll50ArePlayed()
		{
			noAd();
			game.onGame(() => g.mainFSM.initMainMenu(false));
			game.tap(240, 309);	// ARCADE
			game.tap(300, 694);	// START
			// An arcade run starts at world index 1 (world 2) with 2 lives and score 0.
			Assert.Equal((FSMStatus.FSM_PLAYING, PartidaType.Arcade, 2, 0, 1), game.onGame(() => (g.status, g.interPartida.type, g.interPartida.lives, g.interPartida.score, g.currentWorld)));
			// levelsPlayed holds codes of 10 × world + level, so world index 1 level 3 is 13.
			Assert.Equal(new[] { 10 + game.onGame(() => g.currentLevel) }, game.onGame(() => g.interPartida.levelsPlayed.ToArray()));

			playEatAll();
			// Clearing a level moves on to a new one: two codes played, the new level running.
			game.waitFor(() => g.interPartida.levelsPlayed.Count == 2 && g.status == FSMStatus.FSM_PLAYING && !g.partida.endLevel);
			// The 25 points carry over while eatenCoconuts starts again at 0, and the second code
			// is the level now running.
			Assert.Equal((25, 0, true), game.onGame(() => (g.interPartida.score, g.partida.eatenCoconuts, g.interPartida.levelsPlayed[1] == 10 + g.currentLevel)));
			Assert.NotEqual(game.onGame(() => g.interPartida.levelsPlayed[0]), game.onGame(() => g.interPartida.levelsPlayed[1]));

			// with 25 of the 50 levels played the run goes on to an unplayed one; with all 50 played it is over
			int best = game.onGame(() => g.progress.bestArcadeScore);
			// Codes 10 to 59 are the 50 arcade levels: world indexes 1 to 5, ten levels each.
			int[] codes = Enumerable.Range(10, 50).ToArray();
			// OrderBy on a bool puts false first, so the current level's code leads and 24 others
			// follow: 25 played, the current one among them.
			int[] played = game.onGame(() => codes.OrderBy(c => c != 10 * g.currentWorld + g.currentLevel).Take(25).ToArray());
			game.onGame(() => { g.dontMoveEnemies = true; g.interPartida.levelsPlayed = new List<int>(played); });	// no dragon lays a coin meanwhile
			playEatAll();
			game.waitFor(() => g.interPartida.levelsPlayed.Count == 26 && g.status == FSMStatus.FSM_PLAYING && !g.partida.endLevel);
			// The next level is one not yet played.
			Assert.DoesNotContain(game.onGame(() => 10 * g.currentWorld + g.currentLevel), played);
			// With all 50 codes marked played, clearing this level ends the run.
			game.onGame(() => g.interPartida.levelsPlayed = new List<int>(codes));
			playEatAll();
			playWaitMenu(IngameMenuStatus.EndGameArcadeMenu);
			Assert.Empty(tapAreas().Intersect(new[] { "continueArcade", "buyMore" }));		// BEATED ALL LEVELS! in their place
			game.onGame(() => { g.dontMoveEnemies = false; GameStorage.eraseTombstone(); g.progress.bestArcadeScore = best; g.mainFSM.initMainMenu(false); });
		}

		[Fact]
		public void J09_arcadePointsGiveAnExtraLifeAt2000_4000_8000_16000_32000AndThenEvery16000()
		{
			noAd();
			// Starts an arcade game directly, without going through the menus.
			game.onGame(() => { g.mainFSM.initMainMenu(false); g.game.initializeArcadeGame(); g.game.chooseNewLevel(); g.game.loadLevel(); g.mainFSM.initPlay(); });
			// 9000 passes 2000, 4000 and 8000: three extra lives on top of 2 make 5, and the next
			// is due at 16000.
			game.onGame(() => g.interPartida.score = 9000);
			game.waitFor(() => g.interPartida.nextLife == 16000);
			Assert.Equal(5, game.onGame(() => g.interPartida.lives));
			// 40000 passes 16000 and 32000, two lives more (7), after which the step is 16000, so
			// the next is due at 48000.
			game.onGame(() => g.interPartida.score = 40000);
			game.waitFor(() => g.interPartida.nextLife == 48000);
			Assert.Equal(7, game.onGame(() => g.interPartida.lives));
			game.onGame(() => g.mainFSM.initMainMenu(false));
		}

		[Fact]
		public void J10_arcadeGameOverShowsTheRecordAndContinuesFor2AnkhsOrGoesBackToTheArcadeMenu()
		{
			(int best, int spent) = game.onGame(() => (g.progress.bestArcadeScore, g.cfg.cashSpent));
			noAd();
			// A best score of 0 makes any score a record.
			game.onGame(() => { g.progress.bestArcadeScore = 0; g.mainFSM.initMainMenu(false); g.game.initializeArcadeGame(); g.game.chooseNewLevel(); g.game.loadLevel(); g.mainFSM.initPlay(); });
			// Score 30 and exactly 2 ankhs left, the price of the first continue.
			game.onGame(() => { g.interPartida.score = 30; g.cfg.cashSpent += InAppHelper.getRemainingCash() - 2; });
			playDieWithNoLivesLeft();
			playWaitMenu(IngameMenuStatus.EndGameArcadeMenu);
			// 30 beats the record of 0 and is stored as the best.
			Assert.Equal((true, 30), game.onGame(() => (IngameMenu.recordBeated, g.progress.bestArcadeScore)));
			game.tap(240, 418);	// CONTINUE : 2⌂
			Assert.Equal((0, 2, IngameMenuStatus.None), game.onGame(() => (InAppHelper.getRemainingCash(), g.interPartida.lives, g.partida.ingameMenuStatus)));

			playDieWithNoLivesLeft();
			playWaitMenu(IngameMenuStatus.EndGameArcadeMenu);
			// The second game over, still at 30, does not beat the 30 now stored.
			Assert.False(game.onGame(() => IngameMenu.recordBeated));
			game.tap(240, 542);	// MENU
			// MENU after an arcade game over returns to the arcade menu.
			Assert.IsType<MenuArcade>(game.onGame(() => g.menuManager.getCurrentMenu()));
			game.onGame(() => { GameStorage.eraseTombstone(); g.progress.bestArcadeScore = best; g.cfg.cashSpent = spent; g.mainFSM.initMainMenu(false); });
		}

		[Fact]
		public void J10_theSecondArcadeContinueCosts4AnkhsSo3AnkhsOpenTheStore()
		{
			int spent = game.onGame(() => g.cfg.cashSpent);
			noAd();
			game.onGame(() => { g.mainFSM.initMainMenu(false); g.game.initializeArcadeGame(); g.game.chooseNewLevel(); g.game.loadLevel(); g.mainFSM.initPlay(); });
			// nContinues 1 makes this the second continue, priced at 4, with only 3 ankhs left.
			game.onGame(() => { g.interPartida.nContinues = 1; g.cfg.cashSpent += InAppHelper.getRemainingCash() - 3; });
			playDieWithNoLivesLeft();
			playWaitMenu(IngameMenuStatus.EndGameArcadeMenu);
			game.tap(240, 418);	// CONTINUE : 4⌂
			// Nothing is spent, and the store opens instead.
			Assert.Equal(3, game.onGame(() => InAppHelper.getRemainingCash()));
			Assert.IsType<MenuPurchase>(game.onGame(() => g.menuManager.getCurrentMenu()));
			game.onGame(() => { g.directStartTombstone = false; GameStorage.eraseTombstone(); g.cfg.cashSpent = spent; g.mainFSM.initMainMenu(false); });
		}
	}
}
