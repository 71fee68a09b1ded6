/*
 * Draws a flat 32-pixel-high button and registers a slightly larger hit rectangle for it with
 * `MenuGenerator` under the menu ID. `drawButton` sizes the button from the text width, optionally
 * centres it on x, and prints the text in its middle.
 */
using Snippets;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TordeNo.Gui {
    class DefaultButton {
        public static void drawButtonShape(string menuID, SpriteBatch spr, int x, int y, int width, Color col) {
            RectangleDrawer.draw(spr, new Rectangle(x, y, width, 32), col);

            // The hit area extends 2 pixels past each side, so it is 4 wider and 36 high.
            MenuGenerator.addRectangle(new Rectangle(x - 2, y - 2, width + 4, 36), menuID);
        }

        public static void drawButton(string menuID, string text, SpriteBatch spr,
            int x, int y,
            KFont2 font = null, Color? buttonColor = null, Color? textColor = null,
            int forcedSize = 0, bool centered = false) {

            if (buttonColor == null) buttonColor = Color.White;
            if (font == null) font = TordeNo.g.defaultFont;
            // Text 100 pixels wide gives a 172-pixel button; a positive `forcedSize` replaces
            // this.
            int sz = font.getTextWidth(text, PrintFlags.Centered) + 72;
            if (forcedSize > 0) sz = forcedSize;
            if (centered) {
                // With `centered`, the given x becomes the button's middle instead of its left
                // edge.
                x -= sz / 2;
            }
            drawButtonShape(menuID, spr, x, y, sz, (Color)buttonColor);
            if (textColor != null) {
                font.setDefaultColor((Color)textColor);
            }
            // Vertically centres the font within 29 pixels and then shifts it down 6: a font
            // height of 17 gives 6 + 6 = 12.
            int yy = (29 - font.getFontHeight(Vector2.One)) / 2;
            yy = yy + 6;
            var flags = PrintFlags.Centered;
            // `Colorize` is added only when a text colour was given, together with the colour set
            // on the font above.
            if (textColor != null) flags |= PrintFlags.Colorize;
            font.print(spr, x + sz / 2, y + yy, text, flags);
        }
    } //class
} //namespace
