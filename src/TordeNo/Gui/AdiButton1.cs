using Snippets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TordeNo.Gui
{
	/// <summary>
	/// Button of the older own-ad screen: a box centred on centerX, at least minTilesX px wide,
	/// with its text in the menu font scaled by textProp. Registers the box with MenuGenerator.
	/// </summary>
	class AdiButton1
	{
		public static void drawButton(string menuID, string text, SpriteBatch spr, int centerX, int y, Color? normalColor = null, int minTilesX = 0, float textProp = 1f, Color? pressedColor = null)
		{
			// MenuGenerator reports taps only and keeps no pressed state, so pressedColor is not drawn.
			KFont2 font = g.menuFont;
			font.setScale(textProp);

			int width = System.Math.Max(font.getTextWidth(text, PrintFlags.Scale) + 32, minTilesX);
			int height = font.getFontHeight(new Vector2(textProp)) + 16;
			Rectangle rect = new Rectangle(centerX - width / 2, y, width, height);

			RectangleDrawer.draw(spr, rect, normalColor ?? Color.White);
			MenuGenerator.addRectangle(rect, menuID);

			font.print(spr, centerX, y + 8, text, PrintFlags.Centered | PrintFlags.Scale);
		}
	}
}
