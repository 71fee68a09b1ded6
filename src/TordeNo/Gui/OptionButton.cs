/*
 * Draws menu buttons from one button sprite and returns the width used. Each method takes x as the
 * button's horizontal centre and shifts it left by half the width. It then draws the sprite,
 * prints shadowed centred text in the given colour, and places an InvisibleButton under menuID.
 * The placed id is what a menu later receives when the button is pressed.
 */
using Snippets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TordeNo;

namespace TordeNo.Gui
{
	internal class OptionButton
	{
		public static int drawButton(string menuID, string text, int x, int y)
		{
			return drawButton(menuID, text, x, y, Color.White, -1);
		}

		public static int drawButton(string menuID, string text, int x, int y, Color color, int forcedWidth = -1)
		{
			KFont2 font = g.menuFont;
			Rectangle buttonRect = CyraTia.mediumBtn;
			int width = buttonRect.Width;
			if (forcedWidth != -1) {
				width = forcedWidth;
			}
			// x arrives as the centre, so a 280 px button at x=240 is drawn from 100 to 380.
			x -= width / 2;
			Rectangle destRect = new Rectangle(x, y, width, buttonRect.Height);
			g.spriteBatch.Draw(CyraTia.tex, destRect, buttonRect, color);
			font.setDefaultColor(color);
			font.setScale(0.9f);
			// The text anchor is 34 px below the top and one pixel right of centre; the print
			// flags centre it on that point.
			font.print(g.spriteBatch, x + width / 2 + 1, y + 34, text, PrintFlags.AddCenterW | PrintFlags.AddCenterH | PrintFlags.Shadow);
			// The hit area starts at the button's top-left but is 8 px narrower and 8 px shorter
			// than the drawn sprite.
			InvisibleButton.place(menuID, x, y, width - 8, buttonRect.Height - 8, false);
			return width;
		}

		public static int drawExpandedButton(string menuID, string text, int x, int y, int bWidth)
		{
			return drawExpandedButton(menuID, text, x, y, bWidth, Color.White, Color.White);
		}

		/// <summary>
		/// Widens the button without scaling it by joining two unscaled pieces of the sprite. The
		/// left piece is the first width/2 pixels; the right piece is the last width/2 pixels,
		/// drawn starting at the centre. For width 280, each piece is 140 px.
		/// </summary>
		public static int drawExpandedButton(string menuID, string text, int x, int y, int bWidth, Color color, Color textColor)
		{
			KFont2 font = g.menuFont;
			int width = bWidth;
			x -= width / 2;

			Rectangle buttonRect = CyraTia.mediumBtn;
			buttonRect.Width = width / 2;
			g.spriteBatch.Draw(CyraTia.tex, new Vector2(x, y), buttonRect, color);

			buttonRect = CyraTia.mediumBtn;
			// Moves the source rectangle so that it ends at the sprite's right edge.
			buttonRect.X = buttonRect.X + buttonRect.Width - width / 2;
			g.spriteBatch.Draw(CyraTia.tex, new Vector2(x + width / 2, y), buttonRect, color);

			font.setDefaultColor(color);
			font.setScale(0.9f);
			font.print(g.spriteBatch, x + width / 2 + 1, y + 34, text, PrintFlags.AddCenterW | PrintFlags.AddCenterH | PrintFlags.Shadow);
			InvisibleButton.place(menuID, x, y, width - 8, buttonRect.Height - 8, false);
			return width;
		}
	}
}
