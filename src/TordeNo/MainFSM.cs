/*
 * Drives the game's top-level state machine through initialization, loading, menu and play, and
 * routes the host's Update, Draw and lifecycle events to the subsystems that own each state.
 * Update advances the loading steps that need no drawing, runs menus or the game, and feeds
 * gestures, in-menu network messages and ad managers. Draw steps the second loading coroutine once
 * per frame, then draws the current state, the fade, trophy popups and the ad band. Everything is
 * shared through the static `g`, and Update reads `g.tordeNoTime`, which only Draw sets, so each
 * Update sees the time of the previous Draw. Activation, deactivation and exit pause play, save
 * progress and start or stop the network thread through `g.gameIsDeactivated` and `g.exitMode`.
 */
using System;
using System.Net.Mime;
using Snippets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace TordeNo
{
	public class MainFSM
	{
		public delegate void ExitFunction();
		public ExitFunction Exit;
		public MainFSM(ExitFunction exitFunction)
		{
			Exit = exitFunction;
			// Registers itself in the shared `g` so other code can call back into the state
			// machine.
			g.mainFSM = this;
		}
		
		
		
		public void Initialize ()
		{
			TouchPanel.EnabledGestures = GestureType.Tap | GestureType.Hold | GestureType.HorizontalDrag | GestureType.FreeDrag | GestureType.Pinch;
		}


		public void LoadContent()
		{
            g.gameSpriteBatch = new SpriteBatch(g.GraphicsDevice);
            g.guiSpriteBatch = new SpriteBatch(g.GraphicsDevice);

			// The back buffer size is the physical screen size that the GUI and game sizes are
			// scaled against.
			g.screenWidth = g.GraphicsDevice.PresentationParameters.BackBufferWidth;
			g.screenHeight = g.GraphicsDevice.PresentationParameters.BackBufferHeight;

			double ar = (double) g.screenWidth / (double) g.screenHeight;
			
			g.guiWidth = 480;
			g.guiHeight = 800;

			// Example: a 1280x768 back buffer gives an aspect of 1.667, so 480 * 1.667 + 0.1 =
			// 800.1, truncated to 800.
			g.gameWidth = (int) (480 * ar + 0.1f);
			g.gameHeight = 480;

			g.gameWidth = 480;
		}
		public void UnloadContent()
		{
			g.Content.Unload();
			// Content is unloaded before the sprite blocks are cleared.
			SBManager.clearBlocks();
		}


		private int lastMinute = -1;

		/// <summary>
		/// Counts whole minutes of play by watching the minute index change, so a call within the
		/// same minute adds nothing. The first call only records the minute, so the partial minute
		/// before startup is never counted. Example: calls at 119000 ms and then 121000 ms give
		/// indexes 1 and 2, which adds one minute.
		/// </summary>
		void handleTimeCounter(TordeNoTime kgt)
		{
			int totalMinutes = kgt.totalMilis / 60000;
			if (lastMinute == -1 || lastMinute == totalMinutes) {
				//remove frame of 1 minute on startup
			} else {
				g.stats.minutesPlayed++;
				g.minutesPlayedThisSession++;
			}
			lastMinute = totalMinutes;
		}

		public void initMainMenu(bool allowInterstitial = true)
		{
			// Clears every open menu, so the main menu becomes the only one on the stack.
			g.menuManager.clear();
			g.menuManager.addMenu(new Menu.MenuMain());
			g.status = FSMStatus.FSM_MENU;

			g.inAppManager.refreshPurchasedItems();

			// A saved tombstone is resumed only once, when a direct start was requested; clearing
			// the flag first stops later returns to the main menu from loading it again.
			if(GameStorage.isTombstoneAvailable() && g.directStartTombstone){
				g.directStartTombstone = false;
				GameStorage.loadTombstone();
				g.pauseMode = false;
			}

			if(allowInterstitial){
				showInitialInterstitial();
			}
		}


		/// <summary>
		/// Asks for a rating only once, and only after more than 20 minutes of total play.
		/// </summary>
		private bool canAskPlayerToRate()
		{
			if (g.cfg.askedToRateUs) return false;
			if (g.stats.minutesPlayed > 20) return true;
			return false;
		}

		/// <summary>
		/// Each main-menu entry shows at most one popup: the rating request when it is due,
		/// otherwise an interstitial ad unless ad removal was bought.
		/// </summary>
		void showInitialInterstitial()
		{
			mainMenuInitializations++;
			if (canAskPlayerToRate())
			{
				// The flag is set before the popup is shown, so the request is never repeated even
				// if the popup is dismissed.
				g.cfg.askedToRateUs = true;
				g.menuManager.addMenu(new Menu.MenuPopups(Menu.MenuPopupType.RateUs));
			}
			else
			{
				if (g.cfg.noAdvertsPurchased) return;

				if (g.cfg.noAdvertsPurchased == false)
				{
					g.intAdManager.maybeDisplayAd();
				}
			}

		}

		
		public void initPlay()
		{
			// Touches still down from the menu are ignored until every finger lifts, so the tap
			// that started play does not also act in the game.
			Control.disableTouchUntilFingersOut();

			System.GC.Collect();
			g.status = FSMStatus.FSM_PLAYING;
		}

		public void initPlayTombstone()
		{
		}

		/// <summary>
		/// Level number of a slot of the older level screen, numbered as GameProgress numbers
		/// levels (world * 10 + level).
		/// </summary>
		public int getRealLevel(int world, int sublevel)
		{
			return world * g.NumLevelsPerWorld + sublevel;
		}

		/// <summary>
		/// Starts the level picked on the older level screen, as MenuLevel does.
		/// </summary>
		public void initGame()
		{
			// The chosen sub-level becomes the current level, and the tombstone is erased so the
			// old suspended game cannot be resumed over the new one.
			g.currentLevel = g.currentSubLevel;
			GTools.startLevelOrTipMenu();
			GameStorage.eraseTombstone();
		}

		void genericChecker()
		{
		}

		void endLoadingStartMenu()
		{
			// The server greeting is queued before the menu opens, once loading has ended.
			Networking.NetSend.hello();
			initMainMenu();
		}


		public void Update(TordeNoTime kgt)
		{
			// Uses the time stored by the last Draw, not the `kgt` argument.
			handleTimeCounter(g.tordeNoTime);

			// Maps screen coordinates to the 480x800 GUI space. Example: on a 720-wide screen the
			// x scale is 480/720 = 0.667.
			GestureManager.setGUITransformationParameters(0,0,
            		                                      (float) g.guiWidth/g.screenWidth,
            		                                      (float) g.guiHeight/g.screenHeight);
			GestureManager.Update(g.tordeNoTime);

			Networking.NetTools.processInmenuMessages();		

			// The back button only raises a flag here; code elsewhere reads it.
			if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed) g.backPressed = true;


			// While the own-ads control is up it takes over Update, so the state machine, ad
			// managers and game are all frozen.
			if(g.ownAdsControl!=null)
			{
				g.ownAdsControl.Update(g.tordeNoTime);
				return;
			}

			// Ad managers run only after loading has finished, because they depend on content
			// loaded in the earlier steps.
			if (g.status != FSMStatus.FSM_INITIALIZE && g.status != FSMStatus.FSM_LOAD_P1 && g.status != FSMStatus.FSM_LOAD_P2 && g.status != FSMStatus.FSM_LOAD_END)
			{
				if (g.dorrarenAdvertManager != null)
					g.dorrarenAdvertManager.update(g.tordeNoTime, g.cfg.noAdvertsPurchased);

				if (g.intAdManager != null)
					g.intAdManager.update(g.tordeNoTime, g.cfg.noAdvertsPurchased);

			}


			switch (g.status)
			{
				case FSMStatus.FSM_INITIALIZE:
					Initialization.initialize();
					g.status = FSMStatus.FSM_LOAD_P1;
					break;

				// The first loading step runs on an Update, and the coroutine it creates is then
				// stepped by Draw, so the loading screen is redrawn between steps.
				case FSMStatus.FSM_LOAD_P1:
					Initialization.loadP1();
					loadingCoroutine = new Coroutine<bool>(ThreadLoading.secondLoadObject());
					g.status = FSMStatus.FSM_LOAD_P2;
					break;

				// Switches to the menu state through `initMainMenu`, so this runs once.
				case FSMStatus.FSM_LOAD_END:
					endLoadingStartMenu();
					break;

				case FSMStatus.FSM_MENU:
					genericChecker();
					g.menuManager.Update(g.tordeNoTime);
					// When the last menu closes the main menu is rebuilt, so the menu state always
					// has a menu.
					if(g.menuManager.getCurrentMenu()==null)
					{
						initMainMenu();
					}
					break;

				case FSMStatus.FSM_PLAYING:

					Profiler.startStopwatch(1);
					g.game.update(g.tordeNoTime);
					Profiler.stopStopwatch(1);
					break;
			}


		}

		Coroutine<bool> loadingCoroutine;
		int percentageLoaded = 0;
		int mainMenuInitializations = 0;

		private void drawLoadingScreen()
		{
			const int w = 340;
			
			GTools.beginGuiSpriteBatch(SpriteSortMode.Deferred, null, null, null, null);
			if (MenuGfx.isAvailable())
				Menu.MenuMain.drawBackground(false);

			g.menuFont.print(g.guiSpriteBatch, g.guiWidth/2, g.guiHeight/2, "LOADING", PrintFlags.Centered);

			Rectangle rc = new Rectangle(g.guiWidth/2-w/2,g.guiHeight/2+40, w, 32);
			Snippets.RectangleDrawer.draw(g.guiSpriteBatch, rc, Microsoft.Xna.Framework.Color.Red);

			// The bar fills in 19 steps, one per coroutine step. Example: after 10 steps its width
			// is 340 * 10 / 19 = 178 pixels in integer math.
			rc.Width = w * percentageLoaded/19;
			Snippets.RectangleDrawer.draw(g.guiSpriteBatch, rc, Microsoft.Xna.Framework.Color.Green);

			g.guiSpriteBatch.End();

		}

		public void Draw(TordeNoTime kgt)
        {
            // Only Draw sets the shared time, so Update and the network thread read the value from
            // the latest frame.
            g.tordeNoTime = kgt;
            g.nFrames++;
            if (g.ownAdsControl != null)
            {
                g.ownAdsControl.Draw(g.tordeNoTime);
                return;
            }

            switch (g.status)
			{
                case FSMStatus.FSM_LOAD_P1:
                    {
                        drawLoadingScreen();
                    }
                    break;

                case FSMStatus.FSM_LOAD_P2:
                    {
                        // Runs one step of the second loading pass per frame; a `false` result
                        // means the coroutine has ended, and Update then finishes loading.
                        var coroutineExecute = loadingCoroutine.executeStep();
                        percentageLoaded++;
                        if (coroutineExecute == false){
                            g.status = FSMStatus.FSM_LOAD_END;
                        }
                        drawLoadingScreen();
                    }
                    break;

                case FSMStatus.FSM_LOAD_END:
                    drawLoadingScreen();
                    break;

                case FSMStatus.FSM_MENU:
                    {
                        // The menu state also updates the social login helper once per frame.
                        g.facebook.update();

                        Control.addFingerTouchesEffects();
                        g.GraphicsDevice.Clear(new Microsoft.Xna.Framework.Color(0, 0, 0));
                        GTools.beginGuiSpriteBatch(SpriteSortMode.Deferred, null, null, null, null);
                        g.menuManager.Draw(g.tordeNoTime);
                        TouchParticleManager.render();
                        g.guiSpriteBatch.End();

                    }
                    break;

                case FSMStatus.FSM_PLAYING:
                    {
                        Profiler.startStopwatch(0);
                        g.game.draw(g.tordeNoTime);
                        Profiler.stopStopwatch(0, true);
                    }
                    break;

			}

			// Fades, trophy popups and adverts are drawn after every state so they stay on top.
			FadeoutManager.draw(kgt);
			TrophyManager.renderPopup();

			renderAdverts();
		}

		/// <summary>
		/// Unless ad removal was bought, reserves a band at the top for the banner: a gray
		/// rectangle sized from the GUI point (480, 80) mapped to the screen, then a black 480x80
		/// rectangle in raw pixels during menu and play. The external advert manager draws last, in
		/// GUI space.
		/// </summary>
		void renderAdverts()
		{
			if(g.cfg.noAdvertsPurchased == false)
			{
				g.spriteBatch.Begin();
				Vector2 xy = GTools.guiToScreen(new Vector2(480, 80));
				RectangleDrawer.draw(g.spriteBatch, new Rectangle(0,0,(int) xy.X,(int) xy.Y), new Color(64,64,64));
				g.spriteBatch.End();
			}


			if(g.cfg.noAdvertsPurchased == false)
			if(g.status == FSMStatus.FSM_MENU || g.status == FSMStatus.FSM_PLAYING)
			{
				g.spriteBatch.Begin();
				RectangleDrawer.draw(g.spriteBatch, new Rectangle(0,0,480,80), Color.Black);
				g.spriteBatch.End();
			}

			if(g.dorrarenAdvertManager!=null)
			{
				GTools.beginGuiSpriteBatch(SpriteSortMode.Deferred, null, null, null,null);
				g.dorrarenAdvertManager.draw(g.tordeNoTime, g.cfg.noAdvertsPurchased);
				g.guiSpriteBatch.End();
			}

		}




		/*_____________
		 * Events
		 */

		public void OnActivated()
		{
			// Resuming always starts paused so the player is not dropped into live play.
			g.pauseMode = true;
			
			g.inAppManager.refreshPurchasedItems();

			if(g.status == FSMStatus.FSM_PLAYING)
			{
				// The in-memory game is still live, so the tombstone saved on deactivation is
				// discarded.
				GameStorage.eraseTombstone();
			}

			// This must be cleared before restarting the network thread, because the thread exits
			// at once while the flag is set.
			g.gameIsDeactivated = false;
			Snippets.FramerateCalculator.reset();

			Networking.NetThread.restartIfNotRunning();
		}

		public void OnDeactivated()
		{
			// Deactivation pauses only during play, then saves before the flag stops the network
			// thread.
			if(g.status == FSMStatus.FSM_PLAYING)
			{
				g.pauseMode = true;
			}
			saveGameStatus();

			g.gameIsDeactivated = true;
		}

		/// <summary>
		/// A tombstone is written only when no in-game menu other than pause is open.
		/// </summary>
		bool canSaveTombstone()
		{
			if(g.partida.ingameMenuStatus == IngameMenuStatus.None)
				return true;
			if(g.partida.ingameMenuStatus == IngameMenuStatus.PauseMenu)
				return true;

			return false;
		}


		/// <summary>
		/// Saves the suspended game first and then the persistent data and network data, whatever
		/// the state.
		/// </summary>
		public void saveGameStatus()
		{
			if(g.status == FSMStatus.FSM_PLAYING)
			{
				g.pauseMode = true;
				if(canSaveTombstone())
					GameStorage.saveTombstone();
			}

			GameStorage.saveData();
			GameStorage.saveNetworkThreadData();
		}

		public void OnExiting()
		{
			saveGameStatus();

			// Setting exit mode makes the network thread and its waiting requests return at their
			// next check.
			g.exitMode = true;

			mainMenuInitializations = 0;
		}

		public void OnDeviceReset()
		{
			// The device reset loses GPU resources, so the rectangle texture and models are
			// created again.
			RectangleDrawer.createTexture(g.GraphicsDevice);

			//reload all models
			foreach(bool unit in ThreadLoading.loadCustomModels())
			{
			}

			// Renderer, particle and billboard resources are rebuilt only during play, since only
			// play uses them.
			if(g.status == FSMStatus.FSM_PLAYING)
			{
				Render.initialize();
				ParticleManager.initialize();
				BillboardHelper.initialize();
			}

			System.GC.Collect();
		}
		
		public static string getCrashAppString()
		{
			// Example output: "st FSM_PLAYING lev 2,5".
			return  string.Format("st {0} lev {1},{2}",
			                      g.status, g.currentWorld, g.currentLevel);
		}

	}
}
