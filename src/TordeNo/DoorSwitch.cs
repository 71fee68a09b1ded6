/*
 * Finds door-switch tile blocks in the level and attaches each to the one switch object lying over
 * it. Each frame, live rewrites each block's 4 x 2 tiles to show the switch as active or animated,
 * and draw paints a matching 32 x 16 sprite. scanLevel must run before live or draw, because init
 * creates the list they iterate.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TordeNo
{
    class DoorSwitch
    {
        /// <summary>
        /// Stays null until scanLevel runs init.
        /// </summary>
        public static List<DoorSwitch> doorSwitchList;
        public TileLayer layer;
        public int x1, y1;
        public GameObject attachedSwitch;
        /// <summary>
        /// Row offset of the marker tile from the switch graphics row. live sets it to 4 for good
        /// once the switch is active.
        /// </summary>
        public int offY;

        public static void init()
        {
            doorSwitchList = new List<DoorSwitch>();
        }

        public static void scanLevel()
        {
            init();
            int x, y;
            int infoDoorSwitchX = g.infoDoorSwitchIndex & 255;
            int infoDoorSwitchY = g.infoDoorSwitchIndex >> 8;
            foreach (TileLayer l in g.map.layerList)
            {

                // Only layers whose speedX and speedY are both 65536 are scanned.
                if (l.speedX == 65536 && l.speedY == 65536)
                {
                    for (y = 0; y < l.sizeY; y++)
                        for (x = 0; x < l.sizeX; x++)
                        {
                            uint property = l.getTileProperty(x, y, 17);
                            if (property != 0)
                            {
                                TileData t = l.getTileAt(x, y);
                                int dx = (t.index & 255) - infoDoorSwitchX;
                                int dy = (t.index >> 8) - infoDoorSwitchY;
                                // A switch starts at a tile with property 17 in the switch
                                // graphics column and at an even row offset from the switch row.
                                if (dx == 0 && (dy & 1) == 0)
                                {
                                    DoorSwitch ds = new DoorSwitch();
                                    ds.layer = l;
                                    ds.x1 = x;
                                    ds.y1 = y;
                                    ds.offY = dy;
                                    // Looks 4 tiles across and 8 down from the marker. Exactly one
                                    // object must be found there, or the program ends with the
                                    // level and position.
                                    List<GameObject> lgo = gt.getObjectListAt(x << 11, y << 11, (x + 4) << 11, (y + 8) << 11);
                                    if (lgo.Count() != 1)
                                    {
                                        Tools.forceExit(String.Format("Problems looking out for switches {0},{1},{2}", g.currentLevel, x, y));
                                    }
                                    ds.attachedSwitch = lgo[0];
                                    doorSwitchList.Add(ds);

                                }
                            }
                        }
                }
            }
        }

        public static void renderPortes()
        {
        }

        public static void live()
        {
            foreach (DoorSwitch ds in doorSwitchList)
            {
                ds.liveDoorSwitch();
            }
        }
        /// <summary>
        /// Overwrites the 4 x 2 tile block on the layer each frame. The tile index packs column +
        /// row * 256.
        /// </summary>
        public void liveDoorSwitch()
        {
            int x, y;
            int infoDoorSwitchX = g.infoDoorSwitchIndex & 255;
            int infoDoorSwitchY = g.infoDoorSwitchIndex >> 8;
            if (attachedSwitch.switchStatus == 1)
            {                
                offY = 4;
            }
            else
            {
                // Steps the source column through 12, 8, 4 and 0, one step per 256 ms of each 1024
                // ms cycle. For example, totalMilis & 1023 = 100 gives 923 / 256 = 3, so the
                // column moves 12 tiles.
                infoDoorSwitchX += ((1023 - (g.tordeNoTime.totalMilis & 1023)) / 256) * 4;
            }
            for (y = 0; y < 2; y++)
                for (x = 0; x < 4; x++)
                {
                    TileData t;
                    t = new TileData();
                    t.bmpID = (byte)g.infoDoorBmp;
                    t.index = (ushort)((infoDoorSwitchX + x) + ((infoDoorSwitchY + y + offY) * 256));
                    t.flags = 0;

                    layer.setTile(x1 + x, y1 + y, t);
                }
        }

        /// <summary>
        /// Uses g.gameSpriteBatch without beginning it, so the caller must have begun the batch.
        /// </summary>
        public static void draw()
        {
            foreach (DoorSwitch ds in doorSwitchList)
            {
                ds.drawDoorSwitch();
            }
        }

        public void drawDoorSwitch()
        {
            int x, y;
            int infoDoorSwitchX = g.infoDoorSwitchIndex & 255;
            int infoDoorSwitchY = g.infoDoorSwitchIndex >> 8;
            // The sprite source sits 8 tiles left of and 14 tiles above the tile-set switch
            // position in spritesAlone. Egypt levels add 6 more rows below.
            infoDoorSwitchX -= 8; infoDoorSwitchY -= 14;
            if (attachedSwitch.switchStatus == 1)
            {
                infoDoorSwitchY += 4;

            }
            else
            {
                infoDoorSwitchX += ((1023 - (g.tordeNoTime.totalMilis & 1023)) / 256) * 4;
                infoDoorSwitchY += offY;
            }
            x = infoDoorSwitchX;
            y = infoDoorSwitchY;
            Rectangle src, dst;
            Texture2D bmp = g.img.spritesAlone;
            if (g.isEgypt) y += 6;
            src = new Rectangle(x * 8, y * 8, 32, 16);
            dst = new Rectangle(0, 0, 32, 16);
            // The layer's own screen mapping is used so the sprite follows that layer. Dividing by
            // g.zoom turns the result back into batch units.
            Vector2 xy = GameClass.gameToScreenForLayer(new Vector2(x1 * 8, y1 * 8), layer.id);
            dst.X = ((int)(xy.X / g.zoom)) - 1;
            dst.Y = ((int)(xy.Y / g.zoom));
            dst.X += 1;
            dst.Y += 1;

            g.gameSpriteBatch.Draw(bmp, dst, src, Color.White);
        }
    }
}
