/*
 * Loads the in-game sprite atlas and exposes its texture with named source rectangles for arrows,
 * tap and swipe hints, coconut and freeze icons, and two shadow sprites. initialize must be called
 * before tex or any rectangle is used, because texturePack stays null until then and the
 * rectangles keep empty defaults.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;

namespace TordeNo
{
	static class IngameGfx
	{
		private static TexturePack texturePack = null;
		public static Texture2D tex {get{ return texturePack.tex; }}
		
		public static Rectangle arrow;
		public static Rectangle tapHand;
		public static Rectangle swipeArrow;
		public static Rectangle arrowRight;
		public static Rectangle arrowLeft;
		public static Rectangle arrowUp;
		public static Rectangle arrowDown;
		
		public static Rectangle pinkCoconut;
		public static Rectangle yellowCoconut;
		public static Rectangle freeze;
		
		public static Rectangle shadow33;
		public static Rectangle shadow67;

		public static void initialize()
		{
			texturePack = new TexturePack();
			texturePack.initialize("Content/img/ingame.xml", "img/ingame");
			
			acquireData();
		}
		
		private static void acquireData()
		{
			// Each lookup uses the sprite's entry name inside the pack, which can differ from the
			// field name, as with tapIcon.png for tapHand and rightArrow.png for arrowRight.
			arrow = texturePack.getSpriteRectangleByName("arrow.png");
			tapHand = texturePack.getSpriteRectangleByName("tapIcon.png");
			swipeArrow = texturePack.getSpriteRectangleByName("swipeArrow.png");
			arrowRight = texturePack.getSpriteRectangleByName("rightArrow.png");
			arrowLeft = texturePack.getSpriteRectangleByName("leftArrow.png");
			arrowUp = texturePack.getSpriteRectangleByName("upArrow.png");
			arrowDown = texturePack.getSpriteRectangleByName("downArrow.png");
			
			pinkCoconut = texturePack.getSpriteRectangleByName("pinkCoconut.png");
			yellowCoconut = texturePack.getSpriteRectangleByName("yellowCoconut.png");
			freeze = texturePack.getSpriteRectangleByName("freeze.png");
			
			shadow33 = texturePack.getSpriteRectangleByName("shadow33.png");
			shadow67 = texturePack.getSpriteRectangleByName("shadow67.png");
		}
	}
}
