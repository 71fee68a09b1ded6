/*
 * Loads the GUI atlas and exposes its texture, a few named menu sprites and one sprite per world,
 * plus a helper that draws a sprite centred on a point with the GUI sprite batch. isAvailable lets
 * callers confirm that loading produced a texture before drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;

namespace TordeNo
{
	static class MenuGfx
	{
		private static TexturePack texturePack = null;
		public static Texture2D tex {get{ return texturePack.tex; }}
		
		public static Rectangle facebook;
		public static Rectangle facebookHolder;
		public static Rectangle facebookShare;
		public static Rectangle bg1;
		public static Rectangle noAds;
		public static Rectangle[] world;

		public static void initialize()
		{
			texturePack = new TexturePack("Content/GUI/GUI.xml", "GUI/GUI");
			
			acquireData();
		}

		public static bool isAvailable()
		{
			if(texturePack == null)
				return false;
			if(tex == null)
				return false;
			return true;
		}
		
		private static void acquireData()
		{
			bg1 = texturePack.getSpriteRectangleByName("bg1.png");
			noAds = texturePack.getSpriteRectangleByName("noAds.png");
			facebook = texturePack.getSpriteRectangleByName("facebook.png");
			facebookHolder = texturePack.getSpriteRectangleByName("facebookHolder.png");
			facebookShare = texturePack.getSpriteRectangleByName("facebookShare.png");

			world = new Rectangle[g.CurrentWorlds];
			// Sprite names are 1-based while the array is 0-based: world[0] reads world1.png, up
			// to world6.png for the current six worlds.
			for(int n=0; n<g.CurrentWorlds; n++)
				world[n] = texturePack.getSpriteRectangleByName("world" + (n + 1) + ".png");
		}
		
		public static void drawIcon(Rectangle icon, int x, int y)
		{
			// Integer halving centres the icon, so a 33-wide icon drawn at x 100 starts at x 84.
			x -= icon.Width / 2;
			y -= icon.Height / 2;
			
			g.guiSpriteBatch.Draw(texturePack.tex, new Vector2(x, y), icon, Color.White);
		}
		
	}
}
