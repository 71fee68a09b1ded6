/*
 * Draws a 16×16-cell top-down map of the area around the player just below the 3D viewport.
 * render() narrows the graphics viewport to the map box and gets a cell window from
 * getDisplayedMapZone(), centred on the player and clamped to the level. It stores the window's
 * corner in xMapOffset and yMapOffset, then draws walls, pickups, enemies and the player through
 * drawRect(). At the end it restores the full-screen viewport. drawRect() uses the offsets and
 * cellSize set in render(), so it only gives correct positions after render() has set them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;

namespace TordeNo
{
    static class MiniMap
    {
        static int mapPosY = 990; // set on render()
        static int cellSize = 12;    // idem

        /// <summary>
        /// Top-left cell of the shown window; drawRect() subtracts it to get box-relative
        /// positions.
        /// </summary>
        static float xMapOffset, yMapOffset;

        #region region calculator
        /// <summary>
        /// Returns an sx×sy cell window centred on the player, shifted so it extends at most one
        /// cell past the level. Example: level X 0, Width 40, sx 16. Player x 2 gives -6, clamped
        /// to -1. Player x 39 gives 31, which ends past 41, so X becomes 25. A level only 10 wide
        /// centres the window at X -3.
        /// </summary>
        private static RectangleF getDisplayedMapZone(int sx, int sy)
        {
            Rectangle map = g.level.getGameZone();
            RectangleF res = new RectangleF();

            res.X = g.player.position.getVector2().X - sx / 2;
            res.Y = g.player.position.getVector2().Y - sy / 2;
            res.Width = sx;
            res.Height = sy;

            if (res.X < map.X - 1)
                res.X = map.X - 1;

            if (res.Y < map.Y - 1)
                res.Y = map.Y - 1;

            if (res.X + res.Width > map.X + map.Width + 1)
                res.X = map.X + map.Width - sx + 1;

            if (res.Y + res.Height > map.Y + map.Height + 1)
                res.Y = map.Y + map.Height - sy + 1;

            if (map.Width < sx)
                res.X = map.X - (sx - map.Width) / 2;

            if (map.Height < sy)
                res.Y = map.Y - (sy - map.Height) / 2;

            return (res);
        }
        #endregion
        #region drawRect
        private static void drawRect(Vector2 pos, Vector2 size, Color color)
        {
            drawRect(pos.X, pos.Y, size.X, size.Y, color);
        }

        private static void drawRect(float cellX, float cellY, float sizeX, float sizeY, Color color)
        {
            // Example: cellSize 8, xMapOffset 10.5 and cellX 12 give (1.5 × 8) = 12 pixels from
            // the box's left edge.
            int drawPosX = (int)((cellX - xMapOffset) * cellSize);
            int drawPosY = (int)((cellY - yMapOffset) * cellSize);

            Rectangle rect = new Rectangle(drawPosX, drawPosY, (int)(cellSize * sizeX), (int)(cellSize * sizeY));

            RectangleDrawer.draw(g.gameSpriteBatch, rect, color);
        }
        #endregion

        public static void render()
        {
            // zoom serves as both the window height in cells and the divisor of 128, so cellSize
            // is 8 and the box is 128×128 GUI units.
            int sz = 16; // num cells of the displayed square
            // Alpha for the container background; 255 is fully opaque.
            int imapMask = 255; // in case you want to hide the map
            int cx, cy;
            int zoom = 16;

            mapPosY = g.game3dViewport.Y + g.game3dViewport.Height;
            cellSize = 128 / zoom;

            Microsoft.Xna.Framework.Vector2 posInsideScreen;
            Microsoft.Xna.Framework.Vector2 containerDimensionsInsideScreen;

            // The box sits 22 across and 17 below the bottom of the 3D viewport; its size is
            // converted from GUI to screen units.
            posInsideScreen = new Vector2(22, 17 + mapPosY);
            containerDimensionsInsideScreen = GTools.guiToScreen(new Vector2(cellSize * sz, cellSize * zoom));

            // With the viewport moved to the box, drawRect()'s coordinates start at the box
            // corner; the full-screen viewport is set back at the end.
            g.GraphicsDevice.Viewport = new Microsoft.Xna.Framework.Graphics.Viewport((int)posInsideScreen.X,
                                                                                      (int)posInsideScreen.Y,
                                                                                      (int)containerDimensionsInsideScreen.X,
                                                                                      (int)containerDimensionsInsideScreen.Y);

            GTools.beginGameSpriteBatch();

            // draw container
            RectangleDrawer.draw(g.gameSpriteBatch, new Rectangle(0, 0, cellSize * sz, cellSize * zoom), new Color(255, 255, 255, imapMask));

            // compute the 2d displayed area within the map
            RectangleF region = getDisplayedMapZone(sz,zoom);

            xMapOffset = region.X;
            yMapOffset = region.Y;

            // draw walls
            for (cy = 0; cy < region.Height + 1; cy++)
            {
                for (cx = 0; cx < region.Width + 1; cx++)
                {
                    int xx = (int)(region.X + cx);
                    int yy = (int)(region.Y + cy);

                    Cell cur = g.level.getCellAt(xx, yy);

                    if (cur == null) continue;

                    if (cur.isWall)
                        drawRect(xx, yy, 1, 1, Color.Black);

                }
            }


            #region draw game objects
            foreach (GameObject obj in g.level.objectList)
            {
                if (obj == null)
                    break;

                if (!obj.visible)
                    continue;

                // Objects more than one cell outside the window are skipped; the check uses the
                // object's cell coordinates.
                if (obj.position.cellX < region.X - 1 ||
                   obj.position.cellZ < region.Y - 1 ||
                   obj.position.cellX > region.x2 + 1 ||
                   obj.position.cellZ > region.y2 + 1)
                    continue; // cull


                #region object iteration

                // Money and arrows get a 0.3-cell square and powerups a 0.6-cell square, each
                // centred by subtracting half its size. The checks are separate ifs, so an object
                // matching more than one type is drawn more than once.
                if (obj is MoneyObject)
                {
                    drawRect(obj.position.getVector2() - new Vector2(0.15f, 0.15f), 0.3f * Vector2.One, Color.DarkGreen);
                }

                if (obj is Arrow)
                {
                    drawRect(obj.position.getVector2() - new Vector2(0.15f, 0.15f), 0.3f * Vector2.One, Color.DarkGreen);
                }

                if (obj is GenericPowerup)
                {
                    drawRect(obj.position.getVector2() - new Vector2(0.3f, 0.3f), 0.6f * Vector2.One, Color.Red);
                }

                #endregion

            }

            #endregion

            #region draw enemies
            foreach (GenericEnemy cur in g.level.enemyList)
            {
                if (cur == null)
                    continue;

                // determine color of enemy icon
                Color col;

                // Edibility is checked first, so an enemy that can be eaten shows pink even if it
                // could also kill; enemies that can do neither are not shown.
                if (cur.canBeEaten())
                    col = Color.Pink;
                else if (cur.canKillPlayer())
                    col = Color.Red;
                else
                    continue;
                drawRect(cur.position.getVector2() - new Vector2(0.5f, 0.5f), Vector2.One, col);

            }
            #endregion

            #region draw plr
            // The player is drawn last, so its square lies on top of everything else.
            drawRect(g.player.position.getVector2() - new Vector2(0.5f, 0.5f), Vector2.One, Color.Blue);
            #endregion

            g.gameSpriteBatch.End();

            // Restores the full-screen viewport so later drawing is not clipped to the map box.
            g.GraphicsDevice.Viewport = new Microsoft.Xna.Framework.Graphics.Viewport(0, 0, g.screenWidth, g.screenHeight);
        }
    }
}
