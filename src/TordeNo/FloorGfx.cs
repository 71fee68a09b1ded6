/*
 * Loads the floor texture atlas and keeps sixteen source rectangles from it, one per numbered
 * floor sprite, indexed by floor number once initialize has run.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;

namespace TordeNo
{
	static class FloorGfx
	{
		private static TexturePack texturePack = null;
		public static Texture2D tex {get{ return texturePack.tex; }}

		public static Rectangle[] floorArray;

		public static void initialize()
		{
			texturePack = new TexturePack();
			texturePack.initialize("Content/tex/floorCeil/floorPack.xml", "tex/floorCeil/floorPack");
			acquireData();
		}

		private static void acquireData()
		{
			floorArray = new Rectangle[16];
			
			for(int n=0; n<floorArray.Length; n++)
			{
				// Three-digit zero padding turns index 7 into "007.png" and index 15 into
				// "015.png".
				string name = string.Format("{0:000}.png", n);
				floorArray[n] = texturePack.getSpriteRectangleByName(name);
			}
		}
	}
}
