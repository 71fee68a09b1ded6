/*
 * Static helpers used across the game: a generated shadow texture, sprite batch setup for the GUI
 * and game coordinate systems, conversion between GUI and screen coordinates, 2D geometry,
 * four-way direction conversions, a 3D-to-screen projection, player name checks, and game-flow,
 * drawing and sound actions that read and change fields on g. beginGuiSpriteBatch scales each axis
 * by screen size over GUI size, the same factors guiToScreen applies, so converted points match
 * what the GUI batch draws. directionToRotation, rotationToVector and directionToVector agree with
 * one another.
 */
using System;
using Snippets;
using Snippets.Facebook;

using Color = Microsoft.Xna.Framework.Color;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using Vector4 = Microsoft.Xna.Framework.Vector4;
using Matrix = Microsoft.Xna.Framework.Matrix;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Android.Content;

namespace TordeNo
{
	internal	static class GTools
	{
        #region crash custom wrappers

        /// <summary>
        /// Counts failed Begin calls in beginGuiSpriteBatch across all calls; it is never reset, so
        /// only the first and the tenth failure are reported.
        /// </summary>
        static int beginCrashCount;

        #endregion

		#region TEXTURES

		/// <summary>
		/// Opacity for one pixel along one axis: 1 in a central band midaCentre wide, falling
		/// linearly to 0 toward either edge. With textureSize 128 and midaCentre 96, pixels 17 to
		/// 111 return 1 directly, 16 and 112 reach 1 through the fade, pixel 8 gives 8/16 = 0.5,
		/// pixel 120 gives (128 - 120)/16 = 0.5 and pixel 0 gives 0.
		/// </summary>
		static float getAlphaForShadowTexture (int textureSize, int currentPixel, int midaCentre)
		{
			int startOpacity = (textureSize - midaCentre) / 2;
			int endOpacity = (textureSize + midaCentre) / 2;

			if (currentPixel > startOpacity && currentPixel < endOpacity) {
				return 1;
			}
			int numPixelsFadeOut = (textureSize - midaCentre) / 2;
			int d;

			if (currentPixel < textureSize / 2) {
				d = currentPixel;
			} else {
				d = textureSize - currentPixel;
			}

			return (float)d / numPixelsFadeOut;
		}

		/// <summary>
		/// Creates a shadow texture of 128x128.
		/// </summary>
		public static Texture2D createShadowTexture ()
		{
			// The data below is written with a texWidth stride, one row of texWidth pixels per j.
			int holeWidth = 96;
			int holeHeight = 96;
			int texWidth = 128;
			int texHeight = 128;

			Texture2D tex = new Texture2D (g.GraphicsDevice, texWidth, texHeight);
			Color[] data = new Color[texWidth * texHeight];
			for (int j = 0; j < texHeight; j++) {
				for (int i = 0; i < texWidth; i++) {
					float xAlphaValue = getAlphaForShadowTexture (texWidth, i, holeWidth);
					float yAlphaValue = getAlphaForShadowTexture (texHeight, j, holeHeight);
					// Multiplying the two axis values keeps the centre opaque and fades corners in
					// both directions: pixel (8, 8) gets 0.5 * 0.5 = 0.25, and the 0.8 factor
					// lowers that to 0.2; 0.8 is also the darkest the shadow gets.
					float alpha = yAlphaValue * xAlphaValue;
					data [i + j * texWidth] = new Color (0, 0, 0, alpha * 0.8f);
				}
			}
			tex.SetData (data);
			return tex;
		}
		#endregion

		#region token text

		/// <summary>
		/// Returns the bit of data[index] selected by mask as 0 or 1, then moves mask to the next
		/// higher bit, so bits are read from bit 0 upward. After bit 7 (mask 0x80) the mask wraps
		/// to 0x01 and index moves to the next byte; the ref parameters carry this position from
		/// one call to the next.
		/// </summary>
		static int popBit (ref byte[] data, ref int mask, ref int index)
		{
			int r = 0;
			if ((data [index] & mask) != 0) {
				r = 1;
			}
			mask = mask << 1;
			if (mask > 0x80) {
				mask = 0x01;
				++index;
			}
			return r;
		}
		#endregion

		public delegate Vector2 GetWaitingDirtPositionFunc (int nPlayer);

		/// <summary>
		/// Appends an English ordinal suffix: 1 gives 1st, 22 gives 22nd, 103 gives 103rd, and
		/// remainders 10 to 19 of 100 give th, so 112 gives 112th.
		/// </summary>
		public static string getOrdinal (int number)
		{
			string sNumber = string.Format ("{0}", number);
			int i = number % 100;
			if (i > 9 && i < 20) {
				// 10th 11th 12th
				return sNumber + "th";
			} else {
				i = number % 10;		
				if (i == 1)
					return sNumber + "st";
				if (i == 2)
					return sNumber + "nd";
				if (i == 3)
					return sNumber + "rd";
			}
		
			// Also reached by negative numbers, whose remainders are negative, so -21 gives -21th.
			return sNumber + "th";		
		}

		/// <summary>
		/// Begins g.guiSpriteBatch with a transform that stretches GUI coordinates to the screen; a
		/// null state argument falls back to non-premultiplied blending, linear clamped sampling,
		/// no depth test or no culling.
		/// </summary>
		public static void beginGuiSpriteBatch (SpriteSortMode sortMode = SpriteSortMode.Deferred, BlendState blendState = null, SamplerState samplerState = null, DepthStencilState depthStencilState = null, RasterizerState rasterizerState = null)
		{
			var m = Matrix.Identity;
            
			// Separate X and Y factors fill the screen even when the aspect ratios differ;
			// guiWidth 800 and screenWidth 1600 give an X factor of 2.
			m *= Matrix.CreateScale (new Vector3 (g.screenWidth / (float)g.guiWidth, g.screenHeight / (float)g.guiHeight, 1));

			if (blendState == null) {
				blendState = BlendState.NonPremultiplied;
			}

			if (samplerState == null) {
				samplerState = SamplerState.LinearClamp;
			}

			if (depthStencilState == null) {
				depthStencilState = DepthStencilState.None;
			}

			if (rasterizerState == null) {
				rasterizerState = RasterizerState.CullNone;
			}

            try {
                g.guiSpriteBatch.Begin (sortMode, blendState, samplerState, depthStencilState, rasterizerState, null, m);
            } catch (Exception ex) {
                ++beginCrashCount;

                // A throwing Begin is swallowed and leaves the batch unstarted; reporting only the
                // first and tenth failure keeps a failure that repeats every frame from sending a
                // report each time.
                if(beginCrashCount == 10 || beginCrashCount == 1) {
                    CrashReportHelper.reportUnhandledException(ex, string.Format("Crashed BeginGuiSpriteBatch. Crash count={0}", beginCrashCount));
                }
            }
		}

		#region gui_game coordinate system stuff

		/// <summary>
		/// With guiWidth 800 and screenWidth 1600, X 100 becomes 200; screenToGui below applies the
		/// inverse factors.
		/// </summary>
		public static Vector2 guiToScreen (Vector2 gui)
		{
			Vector2 screen;
			screen.X = gui.X * g.screenWidth / g.guiWidth; 
			screen.Y = gui.Y * g.screenHeight / g.guiHeight; 
			return screen;
		}

		public static Vector2 screenToGui (Vector2 screen)
		{
			Vector2 gui;
			gui.X = screen.X * g.guiWidth / g.screenWidth; 
			gui.Y = screen.Y * g.guiHeight / g.screenHeight; 
			return gui;
		}

		/// <summary>
		/// One uniform scale from game width to screen width is used on both axes, so game art
		/// keeps its aspect ratio. Unlike the GUI batch it uses the default depth-stencil state.
		/// </summary>
		public static void beginGameSpriteBatch (RasterizerState customRasterizerState = null)
		{
			if (customRasterizerState == null) {
				customRasterizerState = RasterizerState.CullNone;
			}

			var ratio = g.screenWidth / (float)g.gameWidth;

			var m = Matrix.Identity;

			m *= Matrix.CreateScale (ratio);

			g.gameSpriteBatch.Begin (SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, customRasterizerState, null, m);
		}
		#endregion

		/// <summary>
		/// Case-sensitive: only the prefixes user, User, player and Player count, and a
		/// whitespace-only name is not unset. isValidPlayerName instead compares in upper case and
		/// also rejects blank names.
		/// </summary>
		public static bool isUnsetPlayerName (string playerName)
		{
			if (string.IsNullOrEmpty (playerName)) {
				return true;
			}

			if (playerName.StartsWith ("user") || playerName.StartsWith ("User")) {
				return true;
			}
			if (playerName.StartsWith ("player") || playerName.StartsWith ("Player")) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Centred square crop sized by the shorter side: 640 x 480 gives x = (640 - 480)/2 = 80
		/// and the rectangle (80, 0, 480, 480); 480 x 640 gives (0, 80, 480, 480). An odd
		/// difference rounds the offset down.
		/// </summary>
		public static Rectangle getSourceRectForSquarePhoto (int width, int height)
		{
			int square = 0, longerSize = 0, size = 0, x = 0, y = 0;
			Rectangle rsrc;
			if (height >= width) {
				square = width;
				longerSize = height;
				size = longerSize - square;
				y = size / 2;
				rsrc = new Rectangle (0, y, width, square);
			} else {
				square = height;
				longerSize = width;
				size = longerSize - square;
				x = size / 2;
				rsrc = new Rectangle (x, 0, height, square);
			}

			return rsrc;
		}


		public static void rateGame (string appID = "")
		{
			g.activity.StartActivity (new Intent (Intent.ActionView, Android.Net.Uri.Parse ("market://details?id=" + g.androidPackageName)));
		}


		#region Validations

		public static bool isValidPlayerName (string playerName)
		{
			if (string.IsNullOrEmpty (playerName)) {
				return false;
			}

			if (playerName.ToUpper ().StartsWith ("PLAYER")) {
				return false;
			}

			if (playerName.ToUpper ().StartsWith ("USER")) {
				return false;
			}

			if (playerName.Trim ().Length <= 0) {
				return false;
			}
			return true;
		}
		#endregion


		// entered a string in X;Y format. returns Vector2 with both values
		public static Vector2 stringToVector2 (string str)
		{
			// Needs exactly two parts, each passed to cpp.atof: '1.5;2' gives (1.5, 2), while
			// '1;2;3' or a string without ';' gives (0, 0).
			var strs = str.Split (new char[] { ';' });
			if (strs.Length != 2) {
				return new Vector2 (0, 0);
			}

			return new Vector2 (cpp.atof (strs [0]), cpp.atof (strs [1]));
		}

		public static object getEnumValueFromString (Type enumType, string name)
		{
			return Enum.Parse (enumType, name, true);
		}

		/// <summary>
		/// Computes v - 2(v.n)n, a true mirror reflection only when wall has unit length: v = (1,
		/// -1) with wall (0, 1) gives dot -1 and the result (1, 1).
		/// </summary>
		public static Vector2 reflectVector (Vector2 vector, Vector2 wall)
		{
			var dot = Vector2.Dot (vector, wall);		

			return -2.0f * dot * wall + vector;
		}

		public static float pointToLineDistanceSquared (Vector2 point,  Vector2 linePoint, Vector2 lineVector)
		{
			// Vector2 is passed by value, so the caller's vector stays unnormalized. With B - A of
			// unit length, projection is the distance along the line and n1 the foot of the
			// perpendicular: line through (0, 0) along (2, 0) and point (3, 4) give projection 3,
			// n1 (3, 0) and 16.
			lineVector.Normalize ();

			var A = linePoint;
			var B = linePoint + lineVector;
			var projection = Vector2.Dot (point - A, B - A);
			var n1 = A + projection * (B - A);
			return (point - n1).LengthSquared ();
		}

		/// <summary>
		/// returns -1 or 1
		/// </summary>
		public static int sideOfALine (Vector2 linePos1, Vector2 linePos2, Vector2 point)
		{
			//returns -1 or 1
			bool sign = ((((linePos2.X) - (linePos1.X)) * ((point.Y) - (linePos1.Y)))
				- (((linePos2.Y) - (linePos1.Y)) * ((point.X) - (linePos1.X))) > 0);

			// The test is the cross product of (linePos2 - linePos1) and (point - linePos1): line
			// (0, 0) to (1, 0) with point (0, 1) gives 1 and returns -1, point (0, -1) returns 1,
			// and a point on the line (cross 0) also returns 1.
			if (sign) {
				return -1;
			} else {
				return 1;
			}
		}

		/// <summary>
		/// Atan2 of the cross and dot products gives the angle from v1 to v2 from -pi to pi
		/// whatever their lengths; v1 (1, 0) and v2 (0, 1) give pi/2, and the degrees version below
		/// gives 90.
		/// </summary>
		public static float getSignedAngleBetweenVector2AsRadians (Vector2 v1, Vector2 v2)
		{
			return (float)(Math.Atan2(
				v1.X * v2.Y - v1.Y * v2.X, 
				v1.X * v2.X + v1.Y * v2.Y)
			);
		}


		public static float getSignedAngleBetweenVector2AsDegrees (Vector2 v1, Vector2 v2)
		{
			return MathHelper.ToDegrees (
					(float)(Math.Atan2(
						v1.X * v2.Y - v1.Y * v2.X, 
						v1.X * v2.X + v1.Y * v2.Y)
				)

				);
		}

		/// <summary>
		/// The sine terms carry the opposite signs to the usual counter-clockwise matrix: (1, 0)
		/// rotated by pi/2 gives (0, -1), which directionToVector calls Up.
		/// </summary>
		public static Vector2 rotate2DAngle (Vector2 v, float angle)
		{
			Vector2 ret;
			ret.X = (float)(v.X * Math.Cos(angle) + v.Y * Math.Sin(angle));
			ret.Y = (float)(-v.X * Math.Sin(angle) + v.Y * Math.Cos(angle));
			return ret;
		}

		public static void drawMenuBase (string title, int yOffset = 0)
		{

			//render "Choose"
			g.menuFont.setScale (0.8f);
			g.menuFont.print (g.spriteBatch, g.guiWidth / 2, 60 + yOffset, title, PrintFlags.Center | PrintFlags.VCenter | PrintFlags.Outline);
		}

		/// <summary>
		/// Down is 0, Right 90, Up 180 and Left 270 degrees; rotationToVector turns these back into
		/// the vectors of directionToVector, e.g. 90 degrees gives (sin, cos) = (1, 0). Any other
		/// value, such as None, gives 0.
		/// </summary>
		public static float directionToRotation (Direction4Ways direction)
		{
			switch (direction) {
			case Direction4Ways.Up:
				return MathHelper.ToRadians (180.0f);

			case Direction4Ways.Right:
				return MathHelper.ToRadians (90.0f);

			case Direction4Ways.Down:
				return MathHelper.ToRadians (0.0f);

			case Direction4Ways.Left:
				return MathHelper.ToRadians (270.0f);
			}
			return 0;
		}

		public static Vector2 rotationToVector (float rotation)
		{
			float x;
			float y;

			x = (float)Math.Sin (rotation);
			y = (float)Math.Cos (rotation);
			return new Vector2 (x, y);
		}

		/// <summary>
		/// Y grows downward, so Up is (0, -1); values outside the four directions fall through to
		/// (1, 0), the same as Right.
		/// </summary>
		public static Vector2 directionToVector (Direction4Ways dir)
		{
			switch (dir) {
			case Direction4Ways.Up:
				return new Vector2 (0, -1);

			case Direction4Ways.Down:
				return new Vector2 (0, 1);

			case Direction4Ways.Left:
				return new Vector2 (-1, 0);

			case Direction4Ways.Right:
				return new Vector2 (1, 0);
			}
			return new Vector2 (1, 0);
		}

		public static void directionToVector (Direction4Ways dir, out int x, out int y)
		{
			Vector2 r = directionToVector (dir);
			x = (int)r.X;
			y = (int)r.Y;
		}

		/// <summary>
		/// Ties such as (3, -3) take the vertical branch and give Up; the zero vector gives Down.
		/// </summary>
		public static Direction4Ways vectorToDirection (Vector2 v)
		{
			var absX = Math.Abs (v.X);
			var absY = Math.Abs (v.Y);

			if (absX > absY) {
				if (v.X < 0) {
					return Direction4Ways.Left;
				} else {
					return Direction4Ways.Right;
				}
			} else {
				if (v.Y < 0) {
					return Direction4Ways.Up;
				} else {
					return Direction4Ways.Down;
				}
			}
		}

		public static Direction4Ways getInverseDirection (Direction4Ways dir)
		{
			switch (dir) {
			case Direction4Ways.Up:
				return Direction4Ways.Down;

			case Direction4Ways.Down:
				return Direction4Ways.Up;

			case Direction4Ways.Left:
				return Direction4Ways.Right;

			case Direction4Ways.Right:
				return Direction4Ways.Left;
			}
			return Direction4Ways.None;
		}

		#region projections
		public static Vector3 fastProject (ref Viewport vp, Vector3 source, ref Matrix worldViewProjectionMatrix)
		{
			Vector3 result = Vector3.Transform (source, worldViewProjectionMatrix);

			// Vector3.Transform returns no fourth component, so w is rebuilt from the matrix's
			// fourth column for the perspective divide.
			float w = (source.X * worldViewProjectionMatrix.M14) + (source.Y * worldViewProjectionMatrix.M24) + (source.Z * worldViewProjectionMatrix.M34) + worldViewProjectionMatrix.M44;

			if (!WithinEpsilon (w, 1f)) {
				result.X /= w;
				result.Y /= w;
				result.Z /= w;
			}
			// X and Y go from -1..1 to pixels with Y flipped so +1 is the top row: in an 800 x 480
			// viewport at (0, 0), (0, 0) maps to (400, 240). Z is mapped into MinDepth..MaxDepth.
			result.X = ((((result.X + 1f) * 0.5f) * vp.Width) + vp.X);
			result.Y = ((((-result.Y + 1f) * 0.5f) * vp.Height) + vp.Y);
			result.Z = (result.Z * (vp.MaxDepth - vp.MinDepth)) + vp.MinDepth;
			return result;
		}

		static bool WithinEpsilon (float a, float b)
		{
			float diff = a - b;
			return ((-1E-45f <= diff) && (diff <= 1E-45f));
		}
		#endregion

		#region states
		/// <summary>
		/// For world 0 levels 0 to 7, world 1 level 9 and world 3 level 1, it shows the main menu
		/// with that level's tip popup on top and returns true; any other level is loaded and
		/// played at once, returning false.
		/// </summary>
		public static bool startLevelOrTipMenu ()
		{
			// do we need to go to the mainmenu?
			if (g.currentWorld == 0 && g.currentLevel == 0) {
				// initMainMenu runs only when the state machine is not already in the menu state.
				if (g.status != FSMStatus.FSM_MENU) {
					g.mainFSM.initMainMenu (true);
				}
				g.menuManager.addMenu (new TordeNo.Menu.MenuPopups (TordeNo.Menu.MenuPopupType.GameTipSwipe));
			} else if (g.currentWorld == 0 && g.currentLevel == 1) {
				if (g.status != FSMStatus.FSM_MENU) {
					g.mainFSM.initMainMenu (true);
				}
				g.menuManager.addMenu (new TordeNo.Menu.MenuPopups (TordeNo.Menu.MenuPopupType.GameTipCoconut));
			} else if (g.currentWorld == 0 && g.currentLevel == 2) {
				if (g.status != FSMStatus.FSM_MENU) {
					g.mainFSM.initMainMenu (true);
				}
				g.menuManager.addMenu (new TordeNo.Menu.MenuPopups (TordeNo.Menu.MenuPopupType.GameTipZombie));
			} else if (g.currentWorld == 0 && g.currentLevel == 3) {
				if (g.status != FSMStatus.FSM_MENU) {
					g.mainFSM.initMainMenu (true);
				}
				g.menuManager.addMenu (new TordeNo.Menu.MenuPopups (TordeNo.Menu.MenuPopupType.GameTipDoors));
			} else if (g.currentWorld == 0 && g.currentLevel == 4) {
				if (g.status != FSMStatus.FSM_MENU) {
					g.mainFSM.initMainMenu (true);
				}
				g.menuManager.addMenu (new TordeNo.Menu.MenuPopups (TordeNo.Menu.MenuPopupType.GameTipOrcs));
			} else if (g.currentWorld == 0 && g.currentLevel == 5) {
				if (g.status != FSMStatus.FSM_MENU) {
					g.mainFSM.initMainMenu (true);
				}
				g.menuManager.addMenu (new TordeNo.Menu.MenuPopups (TordeNo.Menu.MenuPopupType.GameTipGhosts));
			} else if (g.currentWorld == 0 && g.currentLevel == 6) {
				if (g.status != FSMStatus.FSM_MENU) {
					g.mainFSM.initMainMenu (true);
				}
				g.menuManager.addMenu (new TordeNo.Menu.MenuPopups (TordeNo.Menu.MenuPopupType.GameTipArrow));
			} else if (g.currentWorld == 0 && g.currentLevel == 7) {
				if (g.status != FSMStatus.FSM_MENU) {
					g.mainFSM.initMainMenu (true);
				}
				g.menuManager.addMenu (new TordeNo.Menu.MenuPopups (TordeNo.Menu.MenuPopupType.GameTipFreeze));
			} else if (g.currentWorld == 1 && g.currentLevel == 9) {
				if (g.status != FSMStatus.FSM_MENU) {
					g.mainFSM.initMainMenu (true);
				}
				g.menuManager.addMenu (new TordeNo.Menu.MenuPopups (TordeNo.Menu.MenuPopupType.GameTipWerewolf));
			} else if (g.currentWorld == 3 && g.currentLevel == 1) {
				if (g.status != FSMStatus.FSM_MENU) {
					g.mainFSM.initMainMenu (true);
				}
				g.menuManager.addMenu (new TordeNo.Menu.MenuPopups (TordeNo.Menu.MenuPopupType.GameTipDragon));
			} else {
				// regular level
				g.interPartida.type = PartidaType.Normal;
				g.interPartida.lives = 2; // only on normal mode
				g.game.loadLevel ();
				g.mainFSM.initPlay ();
				return false;
			}

			return true;
		}
		#endregion

		#region powerups
		public static bool freezeMode ()
		{
			if (g.partida.powerUpTimeLeft <= 0) {
				return false;
			}

			if (g.partida.powerUpType == GameObjectEnum.Freeze) {
				return true;
			}

			return false;
		}
		#endregion


		/// <summary>
		/// Draws the cash counter, container at guiWidth - 154 and amount right-aligned at x + 92,
		/// y + 13, through g.guiSpriteBatch, so it belongs between beginGuiSpriteBatch and End.
		/// </summary>
		public static void printRemainingAnkhs (int price, int y = 110)
		{
			int x;

			PrintFlags flags = PrintFlags.RightAlign;
			x = g.guiWidth - 154;
			g.guiSpriteBatch.Draw (CyraTia.tex, new Vector2 (x, y), CyraTia.ankhContainer, Microsoft.Xna.Framework.Color.White);

			var ankhs = string.Format ("{0}", InAppHelper.getRemainingCash ());
			if (price > InAppHelper.getRemainingCash ()) {
				// When price exceeds the cash, the amount turns red for the first 500 ms of each
				// second, so it blinks.
				if ((g.tordeNoTime.totalMilis % 1000) < 500) {
					flags = flags | PrintFlags.Colorize;
					g.ingameFont.setDefaultColor (Microsoft.Xna.Framework.Color.Red);
				}
			}

			// Amounts of four or more digits, such as 1250, are narrowed to 0.9 and shifted 4
			// units right.
			if(ankhs.Length>3) {
				flags = flags | PrintFlags.Scale;
				g.ingameFont.setScale(0.9f, 1);
				x+=4;
			}

			g.ingameFont.print (g.guiSpriteBatch, x + 92, y + 13, ankhs, flags);

		}


		public static void playAnimalSample ()
		{
			switch (g.cfg.selectedAnimal) {
			case PlayerType.Cow:
				Sound.playSfx (Sound.cow);
				break;

			case PlayerType.Cat:
				Sound.playSfx (Sound.cat);
				break;

			case PlayerType.Pig:
				Sound.playSfx (Sound.pig);
				break;

			case PlayerType.Rooster:
				Sound.playSfx (Sound.rooster);
				return;
			}
		}

		/// <summary>
		/// Draws the picture as a faceSize square, then the holder frame 2 units larger on each
		/// side: x 10, y 10, size 50 give a frame at (8, 8) of 54 x 54. Nothing is drawn while
		/// getTexture returns null.
		/// </summary>
		public static void renderFacebookFace (int x, int y, FacebookUserData friend, int faceSize)
		{
			var tex = g.facebook.getTexture (friend);
			if (tex == null) {
				return;
			}

			var dst = new Rectangle (x, y, faceSize, faceSize);

			g.guiSpriteBatch.Draw (tex, dst, Microsoft.Xna.Framework.Color.White);

			// sprite holder

			dst.X -= 2;
			dst.Width += 4;
			dst.Y -= 2;
			dst.Height += 4;

			g.guiSpriteBatch.Draw (MenuGfx.tex, dst, MenuGfx.facebookHolder, Microsoft.Xna.Framework.Color.White);

		}




		public static void postAnimalBestScore ()
		{
			string msg;
			string animalName;
			string url;

			switch (g.cfg.selectedAnimal) {
			case PlayerType.Cat:
				animalName = "cat";
				url = "http://www.studio.example/web/pacfarm/thisIsCat.html";
				break;
			case PlayerType.Rooster:
				animalName = "rooster";
				url = "http://www.studio.example/web/pacfarm/thisIsRooster.html";
				break;
			case PlayerType.Pig:
				animalName = "pig";
				url = "http://www.studio.example/web/pacfarm/thisIsPig.html";
				break;
			default:
				animalName = "cow";
				url = "http://www.studio.example/web/pacfarm/thisIsCow.html";
				break;
			}
			msg = string.Format ("Hello, this is {0}. I just beat my record with {1} points!", animalName, g.progress.bestArcadeScore);
			g.facebook.postMessage (msg, url);
		}

		public static float getDiffVal (float baseValue, float difficultyExtra)
		{
			return baseValue + g.partida.dificultat * difficultyExtra;
		}

		/// <summary>
		/// Hints of the older hint store: five per "hint5" pack bought and one per Facebook gift.
		/// This game spends no hints.
		/// </summary>
		public static int getRemainingHints ()
		{
			// Prefix match, so every purchased item starting with hint5 counts; two packs plus
			// both gifts give 12.
			int hints = g.inAppManager.countPurchasedItemsStartingWith ("hint5") * 5;
			if (g.cfg.facebookLoginGift)
				hints++;
			if (g.cfg.facebookLikeGift)
				hints++;
			return hints;
		}
	}
}
