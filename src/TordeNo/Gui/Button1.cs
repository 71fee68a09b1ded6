/*
 * Draws a text button centred on x as a white rectangle with a yellow menu-font label, and
 * registers the same rectangle as a tap target with MenuGenerator.
 */
using TordeNo;
using Microsoft.Xna.Framework;
using Snippets;

namespace TordeNo.Gui
{
	class Button1
	{
		public static Color[] buttonBaseColor = new Color[]{new Color(5, 97, 80),
			new Color(131, 71, 6),
			new Color(18, 109, 143),
			new Color(170, 47, 47),
			new Color(140, 120, 17)};

		public static int drawButton(string menuID, string text, int x, int y, int color = 0, int forcedWidth = -1, bool centered = true, float xScale = 1.0f)
		{
			int width = forcedWidth;
			
			KFont2 font = g.menuFont;
			
			// The automatic width is the text width plus 12, so 100-pixel text at x 200 gives a
			// 112-wide button starting at x 144; the width is returned for layout.
			if(width == -1)
				width = font.getTextWidth(text) + 12;

			x -= width/2;

			RectangleDrawer.draw(g.spriteBatch, new Rectangle(x, y, width, 32), Color.White);
			MenuGenerator.addRectangle(new Rectangle(x, y, width, 32), menuID);

			font.setDefaultColor(Color.Yellow);
			
			font.print(g.spriteBatch, x + width/2 + 1, y + 7, text, PrintFlags.Centered);

			return width;
		}
	}
}
