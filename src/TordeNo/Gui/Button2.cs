/*
 * Draws a filled button and registers its hit area with MenuGenerator under menuID, so menu input
 * can match it later. drawButton sizes the button from its text, then draws the shape and prints
 * the label centred on it.
 */
using Snippets;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace TordeNo.Gui
{
    class Button2
    {
        public static void drawButtonShape(string menuID, SpriteBatch spr, int x, int y, int width, Color col)
        {
            RectangleDrawer.draw(spr, new Rectangle(x, y, width, 32 ), col, -1);

            // The hit area is 2 pixels larger than the drawn 32-pixel-tall shape on every side.
            MenuGenerator.addRectangle(new Rectangle(x-2, y-2, width+4, 32+4), menuID);

        }

        public static void drawButton(string menuID, string text, SpriteBatch spr, int x, int y, KFont2 font = null, Color? buttonColor = null, Color? textColor = null, int forcedSize = 0,bool centered = false)
        {
            if (!buttonColor.HasValue)
            {
                buttonColor = new Color(255, 255, 255);
            }


            if (font == null)
                font = TordeNo.g.defaultFont;


            // The width is the text width plus 72 pixels of padding, unless forcedSize is
            // positive.
            int clientWidth = font.getTextWidth(text, PrintFlags.Centered) + 72;

            if (forcedSize > 0)
                clientWidth = forcedSize;

            if (centered)
                x -= clientWidth / 2;

            drawButtonShape(menuID, spr, x, y, clientWidth, buttonColor.Value);

            // Centres the font inside 29 pixels and adds 6. A font 17 high gives fontY 12, so the
            // text is printed 13 below y.
            int fontY = (29 - font.getFontHeight(Vector2.One)) / 2;
            fontY += 6;

            if (textColor.HasValue)
            {
                // Only a given textColor sets a new default colour on the font and adds the
                // Colorize flag.
                font.setDefaultColor(textColor.Value);
            }

            PrintFlags flags = PrintFlags.Centered;

            if (textColor.HasValue)
                flags |= PrintFlags.Colorize;

            font.print(spr, x + clientWidth / 2, y + fontY + 1, text, flags);
        }
    }
}
