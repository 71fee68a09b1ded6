/*
 * Registers rectangular tap targets with MenuGenerator under a menu id, and can paint the area in
 * translucent magenta so it is visible while laying out a screen.
 */
using TordeNo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Snippets;

namespace TordeNo.Gui
{
	class InvisibleButton
	{
		public static void place(string menuID, int x, int y, int width, int height, bool draw = false)
		{
			MenuGenerator.addRectangle(new Rectangle(x, y, width, height), menuID);
			
			if(draw)
				RectangleDrawer.draw(g.spriteBatch, new Rectangle(x, y, width, height), new Color(255, 0, 255, 192));
		}

		public static void place(string menuID, Rectangle rect, bool draw = false)
		{
			MenuGenerator.addRectangle(rect, menuID);
			
			if(draw)
				RectangleDrawer.draw(g.spriteBatch, rect, new Color(255, 0, 255, 192));
		}

		/// <summary>
		/// Forwards to the rectangle overload with painting off.
		/// </summary>
		public static void place(string menuID, SpriteBatch spriteBatch, Rectangle rect)
		{
			place(menuID, rect);
		}
	}
}
