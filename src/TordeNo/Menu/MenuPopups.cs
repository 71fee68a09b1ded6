/*
 * Shows one modal popup, picked by a MenuPopupType passed to the constructor: game tips, a
 * continue-saved-game prompt, a rate-us prompt, a limited offer and a control-method choice. The
 * constructor prepares a 3D animated model, and for the offer a banner ad, for the types that need
 * one. Each frame, Draw runs MenuGenerator.RtDraw and then the drawing routine for the type, which
 * places buttons by id. Update then reads the pressed id through MenuGenerator.RtUpdate and acts
 * on it. Closing goes through g.backPressed: a handled button or a missing ad sets it, and the
 * next update pops the menu.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Snippets;
using TordeNo.Gui;
using TordeNo;

namespace TordeNo.Menu
{
class MenuPopups : GenericMenu
	{
		/// <summary>
		/// Fixed at construction; both Draw and Update switch on it.
		/// </summary>
		MenuPopupType menuType;
		/// <summary>
		/// Stays null for types that have no case in the constructor (swipe, coconut, arrow,
		/// freeze, control choice); their drawing routines never touch it.
		/// </summary>
		DorrarenAnimationPlayer anim;
		AdElement ad;
		/// <summary>
		/// Holds the delegate once, so every drawTip3D render passes the same instance.
		/// </summary>
		DorrarenModel.ShaderSetupCallback shaderSetupCallback;

		/// <summary>
		/// Only SkinnedEffect instances are changed; other effects are left alone. It forces white
		/// diffuse and full alpha, so the model draws untinted and opaque whatever values the
		/// effect had before.
		/// </summary>
		private void shaderSetupCallback_DontCallMeDirectly(Effect _effect, DorrarenModel model, string meshName, ref Matrix world)
		{
			SkinnedEffect effect = _effect as SkinnedEffect;
			if (effect == null)
				return;
			effect.DiffuseColor = Color.White.ToVector3();
			effect.Alpha = 1;
		}

		public MenuPopups(MenuPopupType type)
		{
			menuType = type;
			shaderSetupCallback = shaderSetupCallback_DontCallMeDirectly;

			// Each case picks a model and its starting animation; the orc case also plays its
			// sound once, when the popup is created.
			switch (type)
			{
			case MenuPopupType.GameTipZombie:
				anim = new DorrarenAnimationPlayer(g.model.zombie);
				anim.setAnimation(Anim.Wait);
				break;
			case MenuPopupType.GameTipDoors:
				anim = new DorrarenAnimationPlayer(g.model.saloonDoor);
				anim.setAnimation(Anim.CloseDoor);
				break;
			case MenuPopupType.GameTipOrcs:
				anim = new DorrarenAnimationPlayer(g.model.orc);
				anim.setAnimation(Anim.Wait);
				Sound.playSfx(Sound.orc);
				break;
			case MenuPopupType.GameTipGhosts:
				anim = new DorrarenAnimationPlayer(g.model.ghost);
				anim.setAnimation(Anim.Wait);
				break;
			case MenuPopupType.GameTipWerewolf:
				anim = new DorrarenAnimationPlayer(g.model.werewolf);
				anim.setAnimation(Anim.Wait);
				break;
			case MenuPopupType.GameTipDragon:
				anim = new DorrarenAnimationPlayer(g.model.dragon);
				anim.setAnimation(Anim.Wait);
				break;
			case MenuPopupType.ContinueTombstone:
				anim = new DorrarenAnimationPlayer(g.model.cow);
				anim.setAnimation(Anim.Wait);
				break;
			case MenuPopupType.RateUs:
				anim = new DorrarenAnimationPlayer(g.model.cow);
				anim.setAnimation(Anim.Victory);
				break;
			case MenuPopupType.LimitedOffer1:
				// The offer draws nothing and closes itself while this stays null, so the image is
				// only loaded when the ad was found.
				ad = g.ownAds.getBannerAdByID(14);
				if (ad != null)
					ad.loadImage();

				anim = new DorrarenAnimationPlayer(g.model.cat);
				anim.setAnimation(Anim.Victory);
				break;
			}

		}

		public override void Initialize()
		{
		}

		public override void Draw(TordeNoTime gameTime)
		{
			drawPopupMenu(menuType);
		}

		public override void Update(TordeNoTime gameTime)
		{
			// The bool result is ignored here.
			updatePopupMenu(menuType);
			base.Update(gameTime);
		}

		public bool updatePopupMenu(MenuPopupType type)
		{
			// Handled before any button, so a button that sets g.backPressed below only closes the
			// popup on the next update, with the back sound.
			if (g.backPressed)
			{
				g.backPressed = false;
				Sound.playSfx(Sound.back);
				g.menuManager.back();
			}
			string id;

			// Returns false once a known button id is handled, true when nothing matched or
			// nothing was pressed.
			if (MenuGenerator.RtUpdate(out id))
			{
				switch (id)
				{
				case "back":
					g.backPressed = true;
					return false;
				case "dismissMessage":
					g.backPressed = true;
					return false;
				case "startGame":
					Sound.playSfx(Sound.accept);
					// Starts a fresh normal game with 2 lives, loads the level, then switches the
					// main state machine to play.
					g.interPartida.type = PartidaType.Normal;
					g.interPartida.lives = 2;
					g.game.loadLevel();
					g.mainFSM.initPlay();
					return false;
				case "tombstone":
					Sound.playSfx(Sound.accept);
					// Restores the saved game and opens it in the pause menu rather than playing
					// at once.
					GameStorage.loadTombstone();
					g.pauseMode = true;
					g.partida.ingameMenuStatus = IngameMenuStatus.PauseMenu;
					return false;
				case "newGame":
					Sound.playSfx(Sound.accept);
					// return to "CONTINUE GAME"
					g.menuManager.back();
					// display new level menu
					if (g.interPartida.type == PartidaType.Normal)
					{
						g.menuManager.addMenu(new MenuWorld());
					}
					else
					{
						g.menuManager.addMenu(new MenuArcade());
					}
					return false;
				case "rateUs":
					Sound.playSfx(Sound.accept);
					g.cfg.ratedUs = true;
					GTools.rateGame("");
					g.menuManager.back();
					return false;
				case "getGame14":
					// Records the choice, closes the popup, marks the ad clicked, opens its store
					// link and sets a config flag for the offer.
					g.googleTracker.trackEvent("limitedOffer", "14_yes");
					g.menuManager.back();
					g.ownAds.addToClickedList(ad);
					Tools.openMarketplace(ad.gameLink);
					g.cfg.limitedOffer1Clicked = true;
					return false;
				case "dontGetGame14":
					g.googleTracker.trackEvent("limitedOffer", "14_no");
					g.backPressed = true;
					return false;
				}
			}
			return true;
		}

		public void drawPopupMenu(MenuPopupType type)
		{
			// Buttons are placed by the routines below.
			MenuGenerator.RtDraw();
			switch (type)
			{
			case MenuPopupType.GameTipZombie:
				tipZombie();
				break;
			case MenuPopupType.GameTipSwipe:
				tipSwipe();
				break;
			case MenuPopupType.GameTipCoconut:
				tipCoconut();
				break;
			case MenuPopupType.GameTipDoors:
				tipDoors();
				break;
			case MenuPopupType.GameTipOrcs:
				tipOrcs();
				break;
			case MenuPopupType.GameTipGhosts:
				tipGhosts();
				break;
			case MenuPopupType.GameTipWerewolf:
				tipWerewolf();
				break;
			case MenuPopupType.GameTipDragon:
				tipDragon();
				break;
			case MenuPopupType.GameTipArrow:
				tipArrow();
				break;
			case MenuPopupType.GameTipFreeze:
				tipFreeze();
				break;
			case MenuPopupType.ContinueTombstone:
				continueTombstone();
				break;

			case MenuPopupType.RateUs:
				rateUs();
				break;

			case MenuPopupType.LimitedOffer1:
				limitedOffer1();
				break;
			case MenuPopupType.Win8ChooseControl:
				win8ChooseControl();
				break;
			}
		}

		/// <summary>
		/// Splits on '\n' and strips tabs and '\r' from each line, so the indentation of the
		/// verbatim strings never shows. Line i goes to y + dy*i, centred; with y=440 and dy=30 the
		/// third line lands at 500.
		/// </summary>
		void printText(int y, int dy, string str)
		{
			g.menuFont.setScale(0.6f);
			string[] parts = str.Split(new char[] { '\n' });
			for (int i = 0; i < parts.Length; ++i)
			{
				string line = parts[i].Replace("\t", "").Replace("\r", "");
				g.menuFont.print(g.spriteBatch, g.guiWidth / 2, y + dy * i, line, PrintFlags.XCenter | PrintFlags.Interline);
			}
		}

		void variableWidthButton(int x, int y, string id, string text)
		{
			// Above 200 pixels of text the button is drawn expanded to 320 wide, otherwise at the
			// default size.
			int width = g.menuFont.getTextWidth(text, PrintFlags.None);
			if (width > 200)
				OptionButton.drawExpandedButton(id, text, x, y, 320);
			else
				OptionButton.drawButton(id, text, x, y);
		}

		void twoOptions(int y, string id1, string text1, string id2, string text2)
		{
			// Centres sit at a quarter and three quarters of the GUI width; for a width of 480
			// that is x=120 and x=360.
			variableWidthButton(g.guiWidth / 4, y, id1, text1);
			variableWidthButton(g.guiWidth * 3 / 4, y, id2, text2);
		}

		void okButton(int y, string id1, string text1)
		{
			variableWidthButton(g.guiWidth / 2, y, id1, text1);
		}

		/// <summary>
		/// Draws the background and title, then a 128x128 sprite centred horizontally at y=250
		/// (x=176 for a width of 480), the text, and an OK button at y=630 that starts the game.
		/// </summary>
		void drawTip2D(string title, Rectangle spriteRect, int yPos, string text)
		{
			MenuMain.drawBackground(true);
			GTools.drawMenuBase(title, 80);
			Rectangle dRect = new Rectangle();
			dRect.Width = 128;
			dRect.Height = 128;
			dRect.X = g.guiWidth / 2 - dRect.Width / 2;
			dRect.Y = 250;
			g.spriteBatch.Draw(IngameGfx.tex,
				dRect, spriteRect, Color.White);
			printText(yPos, 30, text);
			okButton(630, "startGame", "OK");
		}

		/// <summary>
		/// Sets up a perspective camera for the menus' 3D models: a 40 degree field of view, looking
		/// from z=10 at the origin with near/far planes of 0.1 and 1300. It also sets the depth,
		/// blend, cull and sampler states that the 3D model render needs.
		/// </summary>
		public static void setupPerspective3D()
		{
			g.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
			g.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
			g.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
			g.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
			float fovd = 40;
			g.cameraProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(fovd), g.GraphicsDevice.Viewport.AspectRatio, 0.1f, 1300);
			// The camera sits 10 units along +Z and looks back at the origin, where the tip models
			// are placed.
			g.cameraViewMatrix = Matrix.CreateLookAt(new Vector3(0, 0, 10), new Vector3(0, 0, 0), Vector3.Up);

		}

		void drawTip3D(string title, Matrix transform, int yPos, string text)
		{
			// The GUI batch is ended here so the background is flushed beneath the model. In
			// Deferred mode, sprites queued after the restart are only drawn when the batch ends,
			// which puts the title, text and buttons over the model rendered below.
			g.GraphicsDevice.Clear(Color.Black);
			MenuMain.drawBackground(true);
			g.guiSpriteBatch.End();
			GTools.beginGuiSpriteBatch(SpriteSortMode.Deferred, null, null, null, null);
			setupPerspective3D();
			GTools.drawMenuBase(title, 96);

			printText(yPos, 30, text);
			okButton(630, "startGame", "OK");

			// Only this path passes the white, opaque shader callback; the other 3D popups pass
			// null.
			anim.render(g.GraphicsDevice, g.cameraProjectionMatrix, g.cameraViewMatrix, transform, shaderSetupCallback);

			// The enemyFrame sprite from CyraTia is centred horizontally at y=210 around the model
			// area.
			g.guiSpriteBatch.Draw(CyraTia.tex, new Vector2(g.guiWidth / 2 - CyraTia.enemyFrame.Width / 2, 210),
				CyraTia.enemyFrame, Color.White);
		}

		void tipWerewolf()
		{
			// Spins one radian per second about Y, a full turn in about 6.3 seconds, raised 0.2
			// units; the zombie, orc, ghost, dragon and tombstone routines use the same transform.
			Matrix transform = Matrix.CreateRotationY(g.tordeNoTime.totalMilis / 1000.0f) *
							   Matrix.CreateTranslation(0, 0.20f, 0);
			// The animation is advanced before drawing, once per frame, for as long as the popup
			// is shown.
			anim.update(g.tordeNoTime.secondsThisFrame);

			drawTip3D("WEREWOLF", transform, 440,
				@"Stalker.
						He's always there.
				");
		}

		void tipSwipe()
		{
			MenuMain.drawBackground(true);
			Rectangle dRect = new Rectangle();
			dRect.Width = 168;
			dRect.Height = 128;
			dRect.X = g.guiWidth / 2 - dRect.Width / 2;
			dRect.Y = 240;

			// With tap control, the 3D viewport is set to the area below the top 80 pixels and the
			// on-screen arrows are drawn, so the tip shows the real tap marks. Otherwise a swipe
			// arrow is drawn at (140,247).
			if (g.cfg.controlMethod == ControlMethod.Tap)
			{
				g.game3dViewport = new Viewport(0, 80, g.guiWidth, g.guiHeight - 80);
				Render.drawArrows(true);
				GTools.drawMenuBase("MOVEMENT", 130);
				g.spriteBatch.Draw(IngameGfx.tex,
					dRect, IngameGfx.tapHand, Color.White);
				printText(440, 30,
					@"Tap red marks to 
							move you character
					");
			}
			else
			{
				GTools.drawMenuBase("MOVEMENT", 80);

				g.spriteBatch.Draw(IngameGfx.tex,
					new Vector2(140, 247), IngameGfx.swipeArrow, Color.White);
				g.spriteBatch.Draw(IngameGfx.tex,
					dRect, IngameGfx.tapHand, Color.White);

				printText(440, 30,
					@"Swipe to 
							move you character
					");
			}
			// Placed at 580, higher than the other tips' 630.
			okButton(580, "startGame", "OK");

		}

		void tipCoconut()
		{
			MenuMain.drawBackground(true);
			GTools.drawMenuBase("POWER UP!", 80);
			Rectangle dRect = new Rectangle();
			dRect.Width = 128;
			dRect.Height = 128;
			dRect.X = g.guiWidth / 2 - dRect.Width / 2;
			dRect.Y = 240;
			g.spriteBatch.Draw(IngameGfx.tex,
				dRect, IngameGfx.pinkCoconut, Color.White);
			printText(440, 30,
				@"Pick pink coconuts
						to be invulnerable
				");

			g.guiSpriteBatch.Draw(CyraTia.tex, new Vector2(g.guiWidth / 2 - CyraTia.enemyFrame.Width / 2, 210),
				CyraTia.enemyFrame, Color.White);

			okButton(630, "startGame", "OK");
		}

		void tipZombie()
		{
			Matrix transform = Matrix.CreateRotationY(g.tordeNoTime.totalMilis / 1000.0f) *
							   Matrix.CreateTranslation(0, 0.20f, 0);
			anim.update(g.tordeNoTime.secondsThisFrame);

			drawTip3D("ZOMBIE", transform, 440,
				@"Zombies follow 
						predefined paths.

						Learn their patterns 
						to avoid them.
				");
		}

		void tipDoors()
		{
			// Fixed tilt of 0.3 radians about X with no spin, raised 0.5 units.
			Matrix transform = Matrix.CreateRotationX(0.3f) *
							   Matrix.CreateTranslation(0, 0.5f, 0);
			anim.update(g.tordeNoTime.secondsThisFrame);
			// Alternates between closing and opening each time the current clip ends, so the door
			// swings in a loop.
			if (anim.endedAnimation())
			{
				if (anim.isType(Anim.CloseDoor))
					anim.setAnimation(Anim.OpenDoor);
				else
					anim.setAnimation(Anim.CloseDoor);
			}

			drawTip3D("DOORS", transform, 440,
				@"Doors remain closed  
						until you eat a 
						certain number of
						coconuts.
				");
		}

		void tipOrcs()
		{
			Matrix transform = Matrix.CreateRotationY(g.tordeNoTime.totalMilis / 1000.0f) *
							   Matrix.CreateTranslation(0, 0.20f, 0);
			anim.update(g.tordeNoTime.secondsThisFrame);

			drawTip3D("ORC", transform, 430,
				@"The orcs walk slowly,
						but will chase you
						on sight.

						Avoid eye contact!
				");
		}

		void tipGhosts()
		{
			Matrix transform = Matrix.CreateRotationY(g.tordeNoTime.totalMilis / 1000.0f) *
							   Matrix.CreateTranslation(0, 0.20f, 0);
			anim.update(g.tordeNoTime.secondsThisFrame);

			drawTip3D("GHOST", transform, 440,
				@"The ghosts wander 
						randomly, but they
						will start chasing you 
						after a while.
				");
		}

		void tipDragon()
		{
			Matrix transform = Matrix.CreateRotationY(g.tordeNoTime.totalMilis / 1000.0f) *
							   Matrix.CreateTranslation(0, 0.20f, 0);
			anim.update(g.tordeNoTime.secondsThisFrame);

			// Starts at 415 so its longer text fits above the OK button.
			drawTip3D("DRAGON", transform, 415,
				@"The dragon will restore
						the eaten coconuts.

						You can't kill him 
						while flying. 

						He can't kill you.
				");
		}

		void tipArrow()
		{
			drawTip2D("ARROWS", IngameGfx.arrowDown, 440,
				@"Arrows force you to go
						to the direction
						it is pointing to.
						
						You must pick them to
						end the level!
				");

			g.guiSpriteBatch.Draw(CyraTia.tex, new Vector2(g.guiWidth / 2 - CyraTia.enemyFrame.Width / 2, 210),
				CyraTia.enemyFrame, Color.White);

		}

		void tipFreeze()
		{
			// The text lines here are less indented, but printText strips the tabs either way.
			drawTip2D("FREEZE!", IngameGfx.freeze, 440,
				@"Pick the freeze icon
			to freeze all enemies
			for a while.
				");

			g.guiSpriteBatch.Draw(CyraTia.tex, new Vector2(g.guiWidth / 2 - CyraTia.enemyFrame.Width / 2, 220),
				CyraTia.enemyFrame, Color.White);

		}

		void continueTombstone()
		{
			Matrix transform = Matrix.CreateRotationY(g.tordeNoTime.totalMilis / 1000.0f) *
							   Matrix.CreateTranslation(0, 0.20f, 0);
			anim.update(g.tordeNoTime.secondsThisFrame);
			g.GraphicsDevice.Clear(Color.Black);
			MenuMain.drawBackground(true);
			g.guiSpriteBatch.End();
			GTools.beginGuiSpriteBatch(SpriteSortMode.Deferred, null, null, null, null);
			setupPerspective3D();
			GTools.drawMenuBase("CONTINUE GAME", 80);

			printText(420, 30,
					@"Last game was not
						finished. Continue?
				");

			// YES restores the saved game; NO returns to the previous menu and opens the level
			// selector.
			okButton(530, "tombstone", "YES");
			okButton(630, "newGame", "NO");
			anim.render(g.GraphicsDevice, g.cameraProjectionMatrix, g.cameraViewMatrix, transform, null);
		}

		void win8ChooseControl()
		{
			// No background is drawn and the title sits at -10; only the title, a question and two
			// buttons are shown.
			GTools.drawMenuBase("Choose control method!", -10);

			printText(190, 26,
				@"Which control method do you 
				prefer?
				");
			twoOptions(360, "w8key", "Keyboard", "w8touch", "Touch panel");

		}
		void rateUs()
		{
			// Tilted 0.7 radians about X, with no spin.
			Matrix transform = Matrix.CreateRotationX(0.7f) * Matrix.CreateTranslation(0, 0.20f, 0);
			anim.update(g.tordeNoTime.secondsThisFrame);
			g.GraphicsDevice.Clear(Color.Black);
			MenuMain.drawBackground(true);
			g.guiSpriteBatch.End();
			GTools.beginGuiSpriteBatch(SpriteSortMode.Deferred, null, null, null, null);
			setupPerspective3D();
			GTools.drawMenuBase("RATE US!", 80);

			printText(400, 30,
				@"Rate us and get
						5 extra ⌂!
			
						We need good ratings to
						bring you better games!
				");
			// YES marks the game as rated and opens the rating page; NO closes through
			// g.backPressed.
			okButton(560, "rateUs", "YES");
			okButton(660, "dismissMessage", "NO");

			anim.render(g.GraphicsDevice, g.cameraProjectionMatrix, g.cameraViewMatrix, transform, null);
		}

		void limitedOffer1()
		{
			// The ad was not found at construction, so the popup asks to close on the next update
			// and draws nothing.
			if (ad == null)
			{
				g.backPressed = true;
				return;
			}
			anim.update(g.tordeNoTime.secondsThisFrame);
			g.GraphicsDevice.Clear(Color.Black);
			MenuMain.drawBackground(true);
			g.guiSpriteBatch.End();
			GTools.beginGuiSpriteBatch(SpriteSortMode.Deferred, null, null, null, null);
			setupPerspective3D();

			printText(490, 30,
					@"Download our newest
						game and get two free
						animals!  (100 ⌂)
				");
			okButton(575, "getGame14", "YES");
			okButton(675, "dontGetGame14", "NO");

			// Display
			const int yStart = 120;
			Rectangle rBg = new Rectangle(60, yStart, 360, 360);
			// The image may not be ready yet, so only the rest of the popup is drawn until it is.
			if (ad.tex != null)
				g.guiSpriteBatch.Draw(ad.tex, rBg, Color.White);

			// Blinks the title: shown in the first second of every two, so at 2500 ms (remainder
			// 500) it is drawn and at 3500 ms (remainder 1500) it is not.
			if ((g.tordeNoTime.totalMilis % 2000) < 1000)
			{
				GTools.drawMenuBase("LIMITED OFFER!", 50);
			}


			// Shrinks the cat to 0.6, tilts it 0.7 radians and moves it to (1.6, -2.9), off centre
			// from the ad image.
			Matrix transform = Matrix.CreateScale(0.6f) * Matrix.CreateRotationX(0.7f) * Matrix.CreateTranslation(1.6f, -2.9f, 0);
			anim.render(g.GraphicsDevice, g.cameraProjectionMatrix, g.cameraViewMatrix, transform, null);
		}
	}
}
