/*
 * Runs the in-game overlay menus: pause, end of level, normal game over and arcade game over. draw
 * picks the menu from g.partida.ingameMenuStatus and places buttons whose ids are the command
 * strings that update handles. update reads the pressed id from MenuGenerator and acts on it: it
 * restarts, advances the level or world, continues for currency, goes to a menu or the purchase
 * screen, or shares a record. recordBeated is set from outside; recordShared stops the share
 * button from showing again after a share.
 */
using OpenTK.Input;
using OpenTK.Graphics;
using OpenTK.Graphics.ES20;
using Snippets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TordeNo;
using TordeNo.Menu;
using TordeNo.Gui;

namespace TordeNo
{
	internal static class IngameMenu
	{
		static bool recordShared = false;
		public static bool recordBeated;

		public static void update()
		{
			string str;
			// The strings matched below are the menuIDs passed to OptionButton and InvisibleButton
			// by the draw methods.
			if (MenuGenerator.RtUpdate(out str))
			{
				switch (str)
				{
				case "retry":
					g.intAdManager.maybeDisplayAd();
					Control.disableTouchUntilFingersOut();
					Sound.playSfx(Sound.back);
					GTools.startLevelOrTipMenu();
					break;
				case "menu":
					Sound.playSfx(Sound.accept);
					g.mainFSM.initMainMenu(true);
					recordShared = false;

					// Leaving before the level has ended saves the run with saveTombstone.
					if (g.partida.endLevel == false) {
						GameStorage.saveTombstone();
					}
					break;
				case "menuArcade":
					Sound.playSfx(Sound.accept);
					g.mainFSM.initMainMenu(true);
					// The main menu is set up first, and then the arcade menu is pushed on top of
					// it.
					g.menuManager.addMenu(new MenuArcade());
					recordShared = false;
					if (g.partida.endLevel == false) {
						GameStorage.saveTombstone();
					}
					break;
				case "nextLevel":
					g.intAdManager.maybeDisplayAd();
					Sound.playSfx(Sound.accept);
					g.currentLevel++;
					GTools.startLevelOrTipMenu();
					break;
				case "nextWorld":
					g.intAdManager.maybeDisplayAd();
					Sound.playSfx(Sound.accept);
					g.currentWorld++;
					g.currentLevel = 0;
					GTools.startLevelOrTipMenu();
					break;
				case "continueNormal":
					Sound.playSfx(Sound.accept);
					Control.disableTouchUntilFingersOut();
					g.interPartida.nContinues++;
					InAppHelper.consumeCash(1);
					// Net gain is 2 lives. The price of 1 matches getContinuePrice for normal
					// games. Each continue also scales difficulty by 0.75, for example 1.0 → 0.75
					// → 0.5625.
					g.interPartida.lives += 3;
					g.interPartida.lives--;
					g.game.restartLevel();
					g.partida.dificultat = g.partida.dificultat * 0.75f;
					g.partida.ingameMenuStatus = IngameMenuStatus.None;
					break;
				// Arcade continue charges nContinues * 2 after the increment, e.g. 2 on the first,
				// 4 on the second, as the label shows.
				case "continueArcade":
					Control.disableTouchUntilFingersOut();
					Sound.playSfx(Sound.accept);
					g.interPartida.nContinues++;
					InAppHelper.consumeCash(g.interPartida.nContinues * 2);
					g.interPartida.lives += 2;
					recordShared = false;
					g.game.restartLevel();				
					break;
				case "resume":
					Control.disableTouchUntilFingersOut();
					// Resuming sets the same flag used for the back key.
					g.backPressed = true;
					break;
				// Offered in place of a continue when the balance is too low. The run is saved and
				// flagged with directStartTombstone, then the menu stack is cleared and only the
				// purchase menu remains.
				case "buyMore":
					Sound.playSfx(Sound.accept);
					g.mainFSM.initMainMenu(false);
					g.menuManager.clear();
					g.menuManager.addMenu(new MenuPurchase());
					GameStorage.saveTombstone();
					g.directStartTombstone = true;
					break;
				case "facebookShare":
					Sound.playSfx(Sound.accept);
					GTools.postAnimalBestScore();
					// Marking the record as shared replaces the share button with a SHARED! label
					// until a new run or a menu exit resets the flag.
					recordShared = true;
					break;
				}
			}
		}
		
		/// <summary>
		/// RtDraw runs first. Because the status holds a single value, at most one of the menus
		/// below is drawn.
		/// </summary>
		public static void draw()
		{
			MenuGenerator.RtDraw();
			if (g.partida.ingameMenuStatus == IngameMenuStatus.EndLevelMenu) {
				drawEndLevelMenu();
			}
			if (g.partida.ingameMenuStatus == IngameMenuStatus.PauseMenu) {
				drawPauseMenu();
			}
			if (g.partida.ingameMenuStatus == IngameMenuStatus.EndGameNormalMenu) {
				drawDeadNormalMenu();
			}
			if (g.partida.ingameMenuStatus == IngameMenuStatus.EndGameArcadeMenu) {
				drawEndArcadeMenu();
			}
		}
				
		static void drawPauseMenu()
		{
			int xPos = g.guiWidth / 2;
			
			int height = 170;
			int distance = 144;
		
			MenuMain.drawTransparentContainer(150);
			OptionButton.drawExpandedButton("resume", "CONTINUE", xPos, height, 280);

			OptionButton.drawButton("retry", "RETRY", xPos, height + distance);
			OptionButton.drawButton("menu", "MENU", xPos, height + distance * 2);
		}
		
		static void drawEndLevelMenu()
		{
			int xPos = g.guiWidth / 2;
			
			int height = 200;
			int distance = 124;
		
			MenuMain.drawTransparentContainer(150);
			// Levels 0–8 offer NEXT LEVEL. Level 9 offers NEXT WORLD only while currentWorld is
			// below 5, so on level 9 of world 5 only RETRY and MENU appear.
			if (g.currentLevel < 9) {
				OptionButton.drawExpandedButton("nextLevel", "NEXT LEVEL", xPos, height, 280);
			} else {
				if (g.currentWorld < 5) {
					OptionButton.drawExpandedButton("nextWorld", "NEXT WORLD", xPos, height, 280);
				}
			}
			OptionButton.drawButton("retry", "RETRY", xPos, height + distance);
			OptionButton.drawButton("menu", "MENU", xPos, height + distance * 2);
		}
		
		/// <summary>
		/// The arcade price is computed before update increments nContinues: 0 continues → 2, 1 →
		/// 4. This matches what continueArcade charges after the increment.
		/// </summary>
		static int getContinuePrice()
		{
			if (g.interPartida.type == PartidaType.Normal) {
				return 1;
			} else {
				return 2 * (1 + g.interPartida.nContinues);
			}
		}
		
		static void drawDeadNormalMenu()
		{
			int xPos = g.guiWidth / 2;
			
			int height = 190;
			int distance = 144;
		
			MenuMain.drawTransparentContainer(150);
			
			string command = "continueNormal";
			// The threshold 1 equals the normal continue price.
			if (InAppHelper.getRemainingCash() < 1) {		
				command = "buyMore";
			}
			
			OptionButton.drawButton("retry", "RETRY", xPos, height + distance);
			OptionButton.drawButton("menu", "MENU", xPos, height + distance * 2);
			
			string continueTxt;
			continueTxt = string.Format("CONTINUE : {0}⌂", getContinuePrice());
			OptionButton.drawExpandedButton(command, continueTxt, xPos, height, 400);			
			
			GTools.printRemainingAnkhs(getContinuePrice(), 110);
		}
		
		static void drawEndArcadeMenu()
		{
			int xPos = g.guiWidth / 2;
			
			int height = 260;
			int distance = 124;
			
			MenuMain.drawTransparentContainer(150);
			
			string command = "continueArcade";
			if (InAppHelper.getRemainingCash() < getContinuePrice()) {		
				command = "buyMore";
			}
			
			g.menuFont.setScale(0.8f);
			g.menuFont.print(g.guiSpriteBatch, xPos, 170, string.Format("SCORE: {0}", g.interPartida.score), PrintFlags.AddCenterW | PrintFlags.AddCenterH);
			
			
			if (recordBeated == true) {
				g.menuFont.print(g.guiSpriteBatch, xPos, 225, string.Format("IMPROVED SCORE!"), PrintFlags.AddCenterW | PrintFlags.AddCenterH);
				if (recordShared == false) {
					Rectangle buttonFacebookRect = MenuGfx.facebookShare;
					Rectangle destRect = new Rectangle(g.guiWidth / 2 - buttonFacebookRect.Width / 2, 280, buttonFacebookRect.Width, buttonFacebookRect.Height);				
					g.guiSpriteBatch.Draw(MenuGfx.tex, destRect, buttonFacebookRect, Color.White);
					InvisibleButton.place("facebookShare", destRect, false);
				} else {
					g.menuFont.print(g.guiSpriteBatch, xPos, 308, string.Format("SHARED!"), PrintFlags.AddCenterW | PrintFlags.AddCenterH);
				}
			}
			
			// A continue is offered only while arcade levels remain; otherwise a completion
			// message takes its place.
			if (g.game.arcadeLevelsAvailable() > 0) {
				string continueTxt;
				continueTxt = string.Format("CONTINUE : {0}⌂", getContinuePrice());
				
				OptionButton.drawExpandedButton(command, continueTxt, xPos, height + distance, 400);			
			} else {
				g.menuFont.print(g.guiSpriteBatch, xPos, 425, string.Format("BEATED ALL LEVELS!"), PrintFlags.AddCenterW | PrintFlags.AddCenterH);
			}
			OptionButton.drawButton("menuArcade", "MENU", xPos, height + distance * 2);
			
			GTools.printRemainingAnkhs(getContinuePrice(), 110);
		}
	}
}
