/*
 * Holds the game's global state as static members that other classes read and replace directly:
 * build constants, graphics devices and sprite batches, fonts, ad and purchase managers, the saved
 * config, stats and progress objects, the current world and level, loaded models and textures, and
 * debug switches. GameStorage swaps cfg, stats and progress when loading and saves only once
 * loadPassed is set. It also keeps a short rolling log and offers translation helpers that look up
 * keys through Lang.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using TordeNo.Gui;
using Snippets;
using Android.Content.Res;
using Android.Content;
using Android.Widget;
using Android.App;
using Microsoft.Xna.Framework.Media;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using System;
namespace TordeNo
{
	internal static class g
	{
		public const int gameID = 13;
		public const string appGenericName = "pacman";
		public const string facebookAppID = "YOUR_FACEBOOK_APP_ID";

		#region IMPORTANT_GAME_PARAMETERS
		public const float HorizontalSpeedMultiplier = 0.88f;
		public const int MaxWorlds = 32;
		/// <summary>
		/// GameProgress uses this as the multiplier when it computes level indices.
		/// </summary>
		public const int NumLevelsPerWorld = 10;
		/// <summary>
		/// MenuGfx sizes its world sprite array from this and reads world1.png up to this number.
		/// </summary>
		public const int CurrentWorlds = 6;
		/// <summary>
		/// Sets the size of GameProgress.trophyProgress.
		/// </summary>
		public const int MaxTrophies = 64;
		#endregion
		
		#region MAIN_OBJECTS
		public static MainFSM mainFSM = null;
		public static GameClass game = null;
		public static GraphicsDevice GraphicsDevice;
		public static GraphicsDeviceManager graphics;
		public static ContentManager Content;
		public static Viewport game3dViewport;
		public static SpriteBatch guiSpriteBatch;
		public static SpriteBatch gameSpriteBatch;

		public static int guiWidth;
		public static int guiHeight;
		public static int gameWidth;
		public static int gameHeight;

		public static int screenWidth;
		public static int screenHeight;
		
		public static int nFrames = 0;
		public static bool exitMode = false;
		public static bool gameIsDeactivated = false;
		
		public static string anonymousUserId = "pa0004";
		
		public static AdvertManager3 dorrarenAdvertManager = null;
		public static IntAdManager intAdManager = null;
		public static OwnAdsControlHelper ownAdsControl;
		public static OwnAds ownAds = new OwnAds(gameID);
		public static GoogleTracker googleTracker;
		
		public static InAppWrapper inAppManager = new InAppWrapper();
		#endregion

		#region MAIN_DATA
		public static int minutesPlayedThisSession = 0;
		public static bool backPressed = false;
		public static Activity1 activity;

		public static FacebookFSM facebook = new FacebookFSM(facebookAppID);

		public static string androidApplicationKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
		public static AssetManager AndroidAssets;
		public static bool isFaultyMali = false;
		/// <summary>
		/// GameStorage.saveData does nothing while this is false.
		/// </summary>
		public static bool loadPassed = false;
		public static string packageVersion = null;
		public static string androidPackageName = "elvolix.pacfarm";

		public static RemoteConsole remoteConsole = new RemoteConsole("192.168.1.98", 2222);
		
		#endregion

		#region RENDER
		public static Matrix cameraProjectionMatrix;
		public static Matrix cameraViewMatrix;

		public static Matrix invertedCameraMatrix;
		public static Matrix WVPMatrix;
		#endregion

		#region GUI
		public static KFont2 ingameFont;
		public static KFont2 menuFont;
		public static KFont2 miniFont;
		
		/// <summary>
		/// Returns ingameFont, so replacing ingameFont also changes the default font.
		/// </summary>
		public static KFont2 defaultFont
		{
			get{ return ingameFont; }
		}
		#endregion
		
		#region CONFIGURATION
		public static List<String> logText = new List<string>();
		public static FSMStatus status = FSMStatus.FSM_INITIALIZE;

		/// <summary>
		/// These defaults stay until GameStorage.loadData replaces them; when no saved file can be
		/// read, only progress is replaced.
		/// </summary>
		public static Stats stats = new Stats();
		public static GameConfig cfg = new GameConfig();
		public static GameProgress progress = new GameProgress();
		public static Partida partida = new Partida();
		public static InterPartida interPartida = new InterPartida();
		public static BoundingFrustum boundingFrustum = new BoundingFrustum(Matrix.Identity); 
		#endregion

		#region MAP_GRAPHICS
		public static TileMap map;
		#endregion
		#region OBJECT_GRAPHICS
		public static class model
		{
			public static DorrarenModel cow;
			public static DorrarenModel dragon;
			public static DorrarenModel ghost;
			public static DorrarenModel orc;
			public static DorrarenModel werewolf;
			public static DorrarenModel zombie;
			
			public static DorrarenModel pig;
			public static DorrarenModel cat;
			public static DorrarenModel rooster;
			public static DorrarenModel cubs;
			
			public static DorrarenModel saloonDoor;
			
			public static Model halfCube;
			public static Model floor;
			public static Model moneda;
		}
		public static class tex
		{
			public static Texture2D[] floorTexture;
			public static Texture2D[] wallTexture;
		}
		public static class ui
		{
			public static Texture2D gifTizLogo;
			public static Texture2D gifTizLogoBadge;
			public static Texture2D gifTizLogoWarning;
			public static Texture2D backButton, creditsContainer, facebookHolder, header, levelButton, levelLock, mainMenuContainer, thumbContainer, worldButton;
		}
		public static class img
		{
			public static Texture2D backgroundMenuImage;
		}
		#endregion
		#region GAMEPLAY_DATA
		public static Song currentSong;
		public static bool directStartTombstone;
		
		/// <summary>
		/// Together with NumLevelsPerWorld these form the level index used by GameProgress; the
		/// tombstone saves and restores both.
		/// </summary>
		public static int currentWorld;
		public static int currentLevel;
		public static int currentSubLevel;
		#endregion

		#region GRAPHICS
		/// <summary>
		/// The same object as guiSpriteBatch; CyraTia and the Gui buttons draw through this name.
		/// </summary>
		public static SpriteBatch spriteBatch
		{
			get{ return guiSpriteBatch; }
		}
		#endregion
		public static int cameraMode = 0;
		public static GameCamera gameCamera = new GameCamera();
		public static DebugCamera debugCamera = new DebugCamera();
		public static Level level;
		public static Player player;

		public static GenericMenuManager menuManager = new GenericMenuManager();

		public static TordeNoTime tordeNoTime = new TordeNoTime();

		/// <summary>
		/// Keeps only the last 16 lines, so adding a 17th drops the oldest. The format puts the
		/// counter first, the milliseconds second and the text last, so entry 3 at 1500 ms reads "3
		/// (1500 ms.):text".
		/// </summary>
		public static void log(string str)
		{
			logText.Add(string.Format("{0} ({2} ms.):{1}", logCounter, str, tordeNoTime.totalMilis));
			
			if(logText.Count() > 16)
				logText.RemoveAt(0);

			logCounter++;
		}
		
		public static bool pauseMode = false;
		public static bool invulnerable = false;
		public static bool dontMoveEnemies = false;
		public static bool showEnemyInfo = false;
		
		private static int logCounter = 0;

		public static string no = "No";
		public static string yes = "Yes";

		public static string NO = "NO";
		public static string YES = "YES";
		
		/// <summary>
		/// Looks up the key through Lang; tUP and tLOW return the same text upper- or lower-cased
		/// with invariant culture rules, so the result does not depend on the device locale.
		/// </summary>
		public static string t(string key)
		{
			return Lang.getText(key);
		}

		public static string tUP(string key)
		{
			return Lang.getText(key).ToUpperInvariant();
		}

		public static string tLOW(string key)
		{
			return Lang.getText(key).ToLowerInvariant();
		}
	}
}
