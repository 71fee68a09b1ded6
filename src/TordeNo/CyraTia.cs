/*
 * Loads one sprite atlas and exposes its texture plus named source rectangles for menu and in-game
 * interface pieces, so any piece is drawn with tex and the matching rectangle. initialize must run
 * once before tex or any rectangle is used: it builds the TexturePack from its XML description and
 * texture, then acquireData copies each sprite's rectangle into a static field. addBackButton ties
 * drawing to input, drawing the back sprite and registering a slightly smaller tap area with
 * MenuGenerator under the given menu id.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;

namespace TordeNo
{
	static class CyraTia
	{
		/// <summary>
		/// Stays null until initialize runs, so reading tex earlier throws a
		/// NullReferenceException.
		/// </summary>
		private static TexturePack texturePack = null;
		public static Texture2D tex {get{ return texturePack.tex; }}
		
		/// <summary>
		/// Each rectangle is a source region inside tex; before initialize they all hold the empty
		/// default Rectangle.
		/// </summary>
		public static Rectangle container;
		public static Rectangle enemyFrame;
		public static Rectangle backBtn;
		public static Rectangle longBtn;
		public static Rectangle mediumBtn;
		public static Rectangle okBtn;
		public static Rectangle optionBtn;
		public static Rectangle smallBtn;
		public static Rectangle pauseBtn;
		public static Rectangle freeCashBtn;
		
		public static Rectangle levelLockedBtn;
		public static Rectangle levelNormalBtn;
		
		public static Rectangle padlock;
		public static Rectangle emptyAchievement;
		public static Rectangle fullAchievement;
		public static Rectangle emptyStar;
		public static Rectangle fullStar;
		
		public static Rectangle swipeDown;
		public static Rectangle swipeUp;
		public static Rectangle worldLockedFrame;
		public static Rectangle worldNormalFrame;
		public static Rectangle charFrameLocked;
		public static Rectangle charFrameNormal;
		public static Rectangle charFrameSelected;
		public static Rectangle padlockBig;
		public static Rectangle ribbon;
		
		public static Rectangle igBoard2;
		public static Rectangle igCoconutIcon;
		public static Rectangle igLifeIcon;
		public static Rectangle igContainer1;
		public static Rectangle igContainer2;
		public static Rectangle igMapFrame;

		public static Rectangle ankh;
		public static Rectangle ankhContainer;
		
		public static void initialize()
		{
			texturePack = new TexturePack();
			texturePack.initialize("Content/img/cyraTia.xml", "img/cyraTia");
			
			acquireData();
		}
		
		/// <summary>
		/// Looks each sprite up by its entry name inside the pack; the scoreboard/ names are
		/// ordinary entry names that include that folder prefix. Adding a sprite takes both a new
		/// field and a lookup here.
		/// </summary>
		private static void acquireData()
		{
			container = texturePack.getSpriteRectangleByName("transparent container.png");
			enemyFrame = texturePack.getSpriteRectangleByName("enemy frame.png");
			backBtn = texturePack.getSpriteRectangleByName("back button.png");
			pauseBtn = texturePack.getSpriteRectangleByName("pause button.png");
			longBtn = texturePack.getSpriteRectangleByName("long button.png");
			mediumBtn = texturePack.getSpriteRectangleByName("medium button.png");
			okBtn = texturePack.getSpriteRectangleByName("ok button.png");
			optionBtn = texturePack.getSpriteRectangleByName("option button.png");
			smallBtn = texturePack.getSpriteRectangleByName("small button.png");
			freeCashBtn = texturePack.getSpriteRectangleByName("freeCash.png");
			
			levelLockedBtn = texturePack.getSpriteRectangleByName("level locked.png");
			levelNormalBtn = texturePack.getSpriteRectangleByName("level normal.png");
			
			padlock = texturePack.getSpriteRectangleByName("padlock small.png");
			emptyAchievement = texturePack.getSpriteRectangleByName("empty achievement.png");
			fullAchievement = texturePack.getSpriteRectangleByName("full achievement.png");
			emptyStar = texturePack.getSpriteRectangleByName("empty star.png");
			fullStar = texturePack.getSpriteRectangleByName("full star.png");
			
			swipeDown = texturePack.getSpriteRectangleByName("swipe down indicator.png");
			swipeUp = texturePack.getSpriteRectangleByName("swipe up indicator.png");
			
			worldLockedFrame = texturePack.getSpriteRectangleByName("world locked frame.png");
			worldNormalFrame = texturePack.getSpriteRectangleByName("world normal frame.png");
			charFrameLocked = texturePack.getSpriteRectangleByName("char frame locked.png");
			charFrameNormal = texturePack.getSpriteRectangleByName("char frame normal.png");
			charFrameSelected = texturePack.getSpriteRectangleByName("char frame selected.png");
			padlockBig = texturePack.getSpriteRectangleByName("padlock big.png");
			ribbon = texturePack.getSpriteRectangleByName("ribbon.png");
			
			igBoard2 = texturePack.getSpriteRectangleByName("scoreboard/board 2.png");
			igCoconutIcon = texturePack.getSpriteRectangleByName("scoreboard/coconut icon.png");
			igLifeIcon = texturePack.getSpriteRectangleByName("scoreboard/life icon.png");
			igContainer1 = texturePack.getSpriteRectangleByName("scoreboard/lives and coconut container.png");
			igContainer2 = texturePack.getSpriteRectangleByName("scoreboard/score container.png");
			igMapFrame = texturePack.getSpriteRectangleByName("scoreboard/map frame.png");
			
			ankh = texturePack.getSpriteRectangleByName("ankh.png");
			ankhContainer = texturePack.getSpriteRectangleByName("ankh indicator.png");
		}

		/// <summary>
		/// Draws the back button centred on (x, y) with g.spriteBatch and registers its tap area.
		/// Like any SpriteBatch.Draw, it must run between Begin and End, and after
		/// MenuGenerator.RtDraw has reset the frame's options.
		/// </summary>
		public static void addBackButton(string menuID, int x = 110, int y = 720)
		{
			Rectangle r = backBtn;
			
			Rectangle dest = new Rectangle();
			// Rectangle is a struct, so dest is a copy and moving it leaves backBtn unchanged.
			dest = r;
			
			// Centring: for a sprite 100 wide at the default x of 110, dest.X becomes 60.
			dest.X = x - r.Width/2;
			dest.Y = y - r.Height/2;
			
			g.spriteBatch.Draw(tex, dest, r, Color.White);
			// Inflate with negative amounts shrinks the rectangle by 16 on the left and right and
			// by 12 on the top and bottom, so a 100 by 80 sprite gets a 68 by 56 tap area centred
			// on it.
			dest.Inflate(-16, -12);
			
			// The final false keeps the tap area unpainted, so only the sprite drawn above shows.
			TordeNo.Gui.InvisibleButton.place(menuID, dest.X, dest.Y, dest.Width, dest.Height, false);
		}
	}
}
