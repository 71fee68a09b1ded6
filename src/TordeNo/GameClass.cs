/*
 * Runs a level session: arcade level picking, level loading, the per-frame update and draw, and
 * the death and level-end flow. Shared state lives on g. interPartida carries lives, score and
 * played levels across levels, while partida is recreated by each loadLevel. update moves the
 * player, enemies and objects, then the menu, then gameTopLogic, which reacts to deaths and level
 * completion. chooseNewLevel must set the world and level before loadLevel reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;
using Snippets.Facebook;

namespace TordeNo {
	class GameClass {
		public GameClass() { }
	
		/// <summary>
		/// Resets the cross-level state for a new arcade run: 2 lives, no continues, the first
		/// extra life at 2000 points.
		/// </summary>
		public void initializeArcadeGame() {
			g.interPartida.type               = PartidaType.Arcade;
			g.interPartida.levelsPlayed       = new List<int>();
			g.interPartida.lives      	      = 2;
			g.interPartida.nContinues 	      = 0;
			g.interPartida.score 			  = 0;
			g.interPartida.nextLife           = 2000;
			DisplayedFriendManager.restart();
		}

		/// <summary>
		/// Level codes are (world + 1) * 10 + level. maxWorld 2 yields codes 10 to 29, minus any
		/// already played.
		/// </summary>
		private List<int> getSelectableLevelList(int maxWorld) {
			List<int> selList = new List<int>();
			for( int w = 0; w < maxWorld; w ++ ) {
				for( int l = 0; l < 10; l ++ ) {
					int c = (w + 1) * 10 + l;
					if( !g.interPartida.levelsPlayed.Contains(c) ) {
						selList.Add(c);
					}
				}
			}
			return selList;
		}
		
		/// <summary>
		/// One more world unlocks per 4 completed levels, capped at 5. For example, 9 completed
		/// gives 1 + 2 = 3.
		/// </summary>
		private int getArcadeMaxSelectableWorld(int nCompletedLevels) {
			int maxSelWorld = 1 + nCompletedLevels/4;
			if (maxSelWorld > 5) maxSelWorld = 5;
			return maxSelWorld;
		}
		/// <summary>
		/// The number of unplayed levels in the unlocked worlds. Zero means the arcade run has
		/// nothing left.
		/// </summary>
		public int arcadeLevelsAvailable() {
			int nCompletedLevels = g.interPartida.levelsPlayed.Count();
			List<int> selList = getSelectableLevelList(getArcadeMaxSelectableWorld(nCompletedLevels));
			return selList.Count();
		}


		/// <summary>
		/// Returns false, leaving the current level as is, when every unlocked level was played.
		/// Otherwise it picks a random unplayed code and records it.
		/// </summary>
		public bool chooseNewLevel() {
			int nCompletedLevels = g.interPartida.levelsPlayed.Count();
			TrophyManager.updateArcadeLevelsPlayed(nCompletedLevels);
			List<int> selList = getSelectableLevelList(getArcadeMaxSelectableWorld(nCompletedLevels));
			if( selList.Count() == 0 ) return false;
			int sel = selList[cpp.randBetween(0, selList.Count())];
			// Code 23 splits into level 3 of world 2, so arcade worlds run from 1 to 5.
			g.currentLevel = sel % 10;
			g.currentWorld = sel / 10;
			g.interPartida.levelsPlayed.Add(sel);
			return true;
		}

		/// <summary>
		/// Order matters here. The level loads before the player is placed at its start, and
		/// Partida is created before decideGameParameters writes into it.
		/// </summary>
		public void loadLevel(){
			// Set up level
			g.level = new Level();
			g.level.loadLevel(g.currentWorld, g.currentLevel);

			// Set up player
			g.player = new Player();
			g.player.initialize();
			g.player.position.setPosition(g.level.startPosition);
			g.player.setDirection(g.level.startDirection);
			
			initializeLevelTextures();

			FlyingCoconutManager.initialize();
			ParticleManager.initialize();
			BillboardHelper.initialize();
			FadeoutManager.initialize();
			Render.initialize();
			
			g.gameCamera.init();
			WerewolfEnemy.classInitializeLevel();	

			// Set up partida parameters
			g.partida = new Partida();

			decideGameParameters();

			ScoreboardRender.scoreScaleTime = 0;
			g.pauseMode = false;

			g.partida.timeSinceLiveStart = 0;

			GC.Collect();
			
			FadeoutManager.startInitialFadein();
		}

		/// <summary>
		/// Each world gets its own floor texture and parameter. Worlds outside 0 to 5 fall back to
		/// texture 0.
		/// </summary>
		void initializeLevelTextures() {
			switch( g.currentWorld ) {
				case 0:
					FloorRender.setFloorTextureData(g.tex.floorTexture[1], 16);
					break;
				case 1:
					FloorRender.setFloorTextureData(g.tex.floorTexture[5], 8);
					break;
				case 2:
					FloorRender.setFloorTextureData(g.tex.floorTexture[3], 16);
					break;
				case 3:
					FloorRender.setFloorTextureData(g.tex.floorTexture[2], 4);
					break;
				case 4:
					FloorRender.setFloorTextureData(g.tex.floorTexture[4], 16);
					break;
				case 5:
					FloorRender.setFloorTextureData(g.tex.floorTexture[0], 1);
					break;
				default:
					FloorRender.setFloorTextureData(g.tex.floorTexture[0], 1);
					break;
			}
		}
		
		/// <summary>
		/// Defaults are 0.75 speed and 3 chasers. World 0 and unknown worlds keep them and leave
		/// dificultat at the new Partida's value. Later worlds raise speed, chasers and difficulty.
		/// </summary>
		void decideGameParameters() {
			g.partida.speedMultiplier = 0.75f;
			g.partida.maxChasingEnemies = 3;
			switch( g.currentWorld ) {
				default: {
					return;
				}
				case 1: {
					g.partida.dificultat = 0.1f;
					return;
				}
				case 2: {
					g.partida.dificultat = 0.2f;
					return;
				}
				case 3: {
					g.partida.speedMultiplier = 0.8f;
					g.partida.maxChasingEnemies = 4;
					g.partida.dificultat = 0.4f;
					return;
				}
				case 4: {
					g.partida.speedMultiplier = 0.8f;
					g.partida.maxChasingEnemies = 4;
					g.partida.dificultat = 0.5f;
					return;
				}
				case 5: {
					g.partida.speedMultiplier = 0.85f;
					g.partida.maxChasingEnemies = 4;
					g.partida.dificultat = 0.7f;
					return;
				}
			}
		}
		
		/// <summary>
		/// Respawns at the centre of the cell where the player died; cell (4, 7) gives (4.5, 0,
		/// 7.5). Enemies reset, but partida and eaten coconuts carry over. The caller takes away
		/// the life.
		/// </summary>
		public void restartLevel() {
			int oldStartX = g.player.position.cellX;
			int oldStartZ = g.player.position.cellZ;
			
			FadeoutManager.startInitialFadein();

			g.level.restartLevelEnemies();
			g.player.initialize();
			g.player.position.setPosition( new Vector3(oldStartX + 0.5f, 0, oldStartZ + 0.5f) );
			g.gameCamera.init();

			g.partida.timeSinceLiveStart = 0;
			
			g.partida.ingameMenuStatus = IngameMenuStatus.None;
		}

		/// <summary>
		/// Only a strictly higher score counts as a record. The posted value packs best score *
		/// 1000 + beaten levels; 350 and 12 give 350012.
		/// </summary>
		void processEndArcadeGame() {
			g.partida.ingameMenuStatus = IngameMenuStatus.EndGameArcadeMenu;
			if (g.progress.bestArcadeScore < g.interPartida.score) {
				g.progress.bestArcadeScore = g.interPartida.score;
				IngameMenu.recordBeated = true;
			}
			else {
				IngameMenu.recordBeated = false;
			}

			if (g.facebook != null && g.facebook.isAuthenticated() && IngameMenu.recordBeated){
				g.facebook.postScore(g.progress.bestArcadeScore * 1000 + g.progress.beatenLevels);
	            FacebookUserData userData = g.facebook.getCurrentUser();
	            if (userData != null){
	            	userData.score = g.progress.bestArcadeScore * 1000 + g.progress.beatenLevels;
	            }
			}
		}

		/// <summary>
		/// Runs after the frame's updates. While the player is dead with lives left, the first
		/// frame starts the fadeout, and once the screen is black a life is spent and the level
		/// restarts. With no lives, the end menu opens, but only from play or the pause menu.
		/// </summary>
		void gameTopLogic() {
			g.partida.timeSinceLiveStart += g.tordeNoTime.secondsThisFrame;

			// CHECK IF PLAYER HAS DIED
			if( g.player.status == PlayerFSM.Dead ) {
				// IT DEPENDS..
				if( g.interPartida.lives <= 0 ) {
					// ARCADE OR NON?
					if( g.partida.ingameMenuStatus == IngameMenuStatus.None || g.partida.ingameMenuStatus == IngameMenuStatus.PauseMenu ) {
						if( g.interPartida.type == PartidaType.Arcade ) {
							processEndArcadeGame();
						} else {
							g.partida.ingameMenuStatus = IngameMenuStatus.EndGameNormalMenu;
						}
					}
				} else {
					if( FadeoutManager.isBlack() ) {
						g.interPartida.lives --;
						restartLevel();
						return;	// Avoids weird ingameMenu/enemy update conditions.
					} else if( !FadeoutManager.isFadingOut() ) {
						FadeoutManager.startEndFadeout();
					}
				}
			}
			
			// CHECK IF LEVEL HAS ENDED
			if( g.partida.eatenCoconuts >= g.level.nCoconuts && !g.partida.endLevel ){
				g.partida.endLevel = true;
				g.player.anim.setAnimation(Anim.Victory);
				GTools.playAnimalSample();
				g.gameCamera.startZoomIn();
				
				if (g.interPartida.type == PartidaType.Normal && g.progress.levelBeated(g.currentWorld, g.currentLevel)){
					g.facebook.postScore(g.progress.bestArcadeScore * 1000 + g.progress.beatenLevels);
				}

				if (g.interPartida.type == PartidaType.Normal){
				TrophyType worldTrophy = TrophyType.None;
					switch(g.currentWorld)  {
						case 0: worldTrophy = TrophyType.BeatWorld1;  break;
						case 1: worldTrophy = TrophyType.BeatWorld2;  break;
						case 2: worldTrophy = TrophyType.BeatWorld3;  break;
						case 3: worldTrophy = TrophyType.BeatWorld4;  break;
						case 4: worldTrophy = TrophyType.BeatWorld5;  break;
					}
					
					// Trophy progress is (level + 1) / 10, so level 4 reports 0.5. Worlds outside
					// 0 to 4 pass TrophyType.None.
					TrophyManager.setProgress (worldTrophy, (g.currentLevel + 1) / 10.0f);
				}
			}

			// END LEVEL COSITAS !!
			if( g.partida.endLevel && !g.gameCamera.isZooming() ) {
				g.gameCamera.startZoomIn();
			}

			// Waits until the camera offset's squared length drops below 1. In arcade, once the
			// screen is black it loads the next level; while levels remain it fades out; otherwise
			// it ends the run. Setting lives to 0 and Dead sends the death branch to its no-lives
			// path. That path skips this menu, since the status is already EndGameArcadeMenu.
			if( g.partida.endLevel && g.gameCamera.currentDelta.LengthSquared() < 1f ) {
				if( g.interPartida.type == PartidaType.Arcade ) {
					if( FadeoutManager.isBlack() ) {
						chooseNewLevel();
						g.game.loadLevel();
						g.mainFSM.initPlay();
					} else if( arcadeLevelsAvailable() > 0 ) {
						FadeoutManager.startEndFadeout();
					} else if( g.partida.ingameMenuStatus != IngameMenuStatus.EndGameArcadeMenu ) {
						processEndArcadeGame();
						g.interPartida.lives = 0;
						g.player.status = PlayerFSM.Dead;
					}
				} else {
					// Runs only for world 0 level 1, and only before the status becomes
					// EndLevelMenu.
					if( g.partida.ingameMenuStatus != IngameMenuStatus.EndLevelMenu && g.currentWorld == 0 && g.currentLevel == 1 ) {
						Com.Purplebrain.Giftiz.Sdk.GiftizSDK.MissionComplete((Android.App.Activity)g.activity);
					}
					g.intAdManager.maybeDisplayAd();
					
					g.partida.ingameMenuStatus = IngameMenuStatus.EndLevelMenu;
				}
			}

			// The power-up timer runs only while unpaused, and it is clamped at 0.
			if( !g.pauseMode && g.partida.powerUpTimeLeft > 0 ) {
				g.partida.powerUpTimeLeft -= g.tordeNoTime.secondsThisFrame;
				if( g.partida.powerUpTimeLeft < 0 ) g.partida.powerUpTimeLeft = 0;
			}
			
			if( g.pauseMode && g.partida.ingameMenuStatus == IngameMenuStatus.None ) {
				g.partida.ingameMenuStatus = IngameMenuStatus.PauseMenu;
			}

			// The threshold doubles up to 16000, then grows by 16000: 2000, 4000, 8000, 16000,
			// 32000, 48000. Only one life is given per frame.
			if( g.interPartida.type == PartidaType.Arcade ) {
				if( g.interPartida.score >= g.interPartida.nextLife ) {
					if( g.interPartida.nextLife > 16000 ) {
						g.interPartida.nextLife += 16000;
					} else {
						g.interPartida.nextLife = g.interPartida.nextLife * 2;
					}
					
					g.interPartida.lives ++;
					
					TouchParticleManager.addTouch(270f, 715f);
					TrophyManager.addToPopupList(new GenericTextPopup("EXTRA LIFE"));
				}
			}
		}

		/// <summary>
		/// On an end menu, Back returns to the main menu. During play it pauses. In any other menu
		/// it closes the menu and unpauses.
		/// </summary>
		void handleBack() {
			
			if (g.partida.ingameMenuStatus == IngameMenuStatus.EndLevelMenu || 
			    g.partida.ingameMenuStatus == IngameMenuStatus.EndGameNormalMenu ||
			    g.partida.ingameMenuStatus == IngameMenuStatus.EndGameArcadeMenu){
				g.backPressed = false;
				g.mainFSM.initMainMenu(true);
			}
			else if( g.partida.ingameMenuStatus == IngameMenuStatus.None ){
				g.partida.ingameMenuStatus = IngameMenuStatus.PauseMenu;
				g.pauseMode = true;
				g.backPressed = false;
			}
			else {
				g.partida.ingameMenuStatus = IngameMenuStatus.None;
				g.pauseMode = false;
				g.backPressed = false;
			}
		}

		public void update(TordeNoTime kgt) {
			if( g.backPressed ) {
				Sound.playSfx(Sound.back);
				handleBack();
			}
			
			if( !g.remoteConsole.disableUpdate ) {
				if( !g.partida.endLevel && !g.pauseMode ) {
					// Basic stuff
					g.player.update();
					
					Collisions.checkObjectCollisions(g.player);
					Collisions.checkEnemyCollisions(g.player);
					g.player.setHeight(FloorManager.getHeightAt(g.player.position.getVector2()));
					
					WerewolfEnemy.classUpdate(kgt);
					
					if( !g.dontMoveEnemies ) {
						// Iterates backward and skips null entries.
						for( int i = g.level.enemyList.Count()-1; i >= 0; i -- ) {
							GenericEnemy wEn = g.level.enemyList[ i ];
							if( wEn != null ) {
								wEn.update(kgt);
								wEn.setHeight(FloorManager.getHeightAt(wEn.position.getVector2()));
							}
						}
					}
										
					// More basic stuff
					for( int i = 0; i < g.level.objectList.Count(); i ++ ){
						if( g.level.objectList[i] == null ) break;
						if( g.level.objectList[i] is IUpdatable )
							(g.level.objectList[i] as IUpdatable).update();
					}
				}				
			}
			
			FlyingCoconutManager.update(kgt);
			if( g.partida.ingameMenuStatus != IngameMenuStatus.None ) {
				IngameMenu.update();
			}
			gameTopLogic();

		}

		public void incrementEatenCoconuts() {
			g.partida.eatenCoconuts ++;
			ScoreboardRender.scoreScaleTime = 0.4f;
			TrophyManager.updateEatCoconutProgress(true);
		}
		public void incrementEatenPowerups() {
			// The streak resets only when no power-up is active. pick calls this before setting
			// the new timer.
			if( g.partida.powerUpTimeLeft <= 0 ) g.partida.enemiesInARow = 0;
			TrophyManager.updateEatPowerupProgress(true);
		}
		public void incrementEatenEnemies(){
			TrophyManager.updateEatEnemyProgress(true);
			TrophyManager.updateInARowProgress();
		}

		static Matrix[] transforms = new Matrix[64];
		/// <summary>
		/// Sizes are scaled from an 800-tall GUI reference: an 80 top bar and a 160 touch area at
		/// the bottom. At guiHeight 800 the 3D area spans y 80 to 640, or starts at 0 when ads were
		/// removed.
		/// </summary>
		Viewport getGameViewport() {
			//---------------Game 3D area----------------
			Vector2 game3dTopLeft,game3dBottomRight;
			int touchAreaHeight = 160 * g.guiHeight / 800;
			int menuBarHeight = 80 * g.guiHeight / 800;
			game3dTopLeft = new Vector2( 0, menuBarHeight );

			if (g.cfg.noAdvertsPurchased) game3dTopLeft = new Vector2(0,0);

			game3dBottomRight = new Vector2( g.guiWidth, g.guiHeight-touchAreaHeight );

			Vector2 game3dTopLeftReal = GTools.guiToScreen(game3dTopLeft);

			Vector2 game3dBottomRightReal = GTools.guiToScreen(game3dBottomRight);

			return new Viewport( (int)game3dTopLeftReal.X, (int)game3dTopLeftReal.Y, (int)(game3dBottomRightReal.X-game3dTopLeftReal.X), (int)(game3dBottomRightReal.Y-game3dTopLeftReal.Y) );

		}
		private static StringBuilder debugWorkSB = new StringBuilder(128);
		
		public void draw(TordeNoTime kgt){
			g.GraphicsDevice.Clear(Color.Red);
			
			// DRAW VISIBLE THINGS
			FramerateCalculator.newFrame(g.tordeNoTime);
			g.game3dViewport = getGameViewport();
			g.GraphicsDevice.Viewport = g.game3dViewport;
			g.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
			g.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
			g.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
			g.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
			float fov;
			float aspectRatio;

			if (g.cfg.noAdvertsPurchased) {
				fov = 45;
				// Adding 80 to the width widens the aspect: a 480x560 viewport gives 1.0.
				aspectRatio = (g.game3dViewport.Width + 80) / (float)g.game3dViewport.Height;
			}
			else {
				fov = 40;
				aspectRatio = (g.game3dViewport.Width + 80) / (float)g.game3dViewport.Height;
			}

			fov = 40;

			g.cameraProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(fov), aspectRatio, 0.1f, 1300.0f);
			
			// Camera & matrix calculations
			if (g.cameraMode == 0) {
				g.gameCamera.update();
				g.cameraViewMatrix = g.gameCamera.getMatrix();
			} else {
				g.debugCamera.update();
				g.cameraViewMatrix = g.debugCamera.getMatrix();
			}

			// The inverse provides the camera axes for BillboardHelper.draw.
			g.invertedCameraMatrix = Matrix.Invert(g.cameraViewMatrix);
			g.boundingFrustum.Matrix = g.cameraViewMatrix * g.cameraProjectionMatrix;
			g.WVPMatrix = Matrix.Multiply(g.cameraViewMatrix, g.cameraProjectionMatrix);
			
			// ------------------Rendering!---------------------
			
			// 3D RENDERING
			Profiler.startStopwatch(3);
			Render.renderLevel3D();
			Profiler.stopStopwatch(3);

			// 2D RENDERING
			Profiler.startStopwatch(2);
			// The 2D pass draws over the full screen, not just the 3D viewport.
			g.GraphicsDevice.Viewport = new Viewport(0,0,g.screenWidth,g.screenHeight);
			GTools.beginGuiSpriteBatch(SpriteSortMode.Deferred, null, null, null, null);
			
			Render.drawArrows(false);
			ScoreboardRender.drawScoreboard();
			FlyingCoconutManager.draw();
			TouchParticleManager.render();
			
			if( g.partida.ingameMenuStatus != IngameMenuStatus.None ) {
				IngameMenu.draw();
			}
			
			if( g.interPartida.type == PartidaType.Arcade && g.partida.ingameMenuStatus == IngameMenuStatus.None ) {
				DisplayedFriendManager.render();
			}
			g.guiSpriteBatch.End();
			Profiler.stopStopwatch(2);
		}
	}
}
