/*
 * Runs tile explosions as a list of timed entries. Entries are added singly or in a fixed bomb
 * pattern. processExplosionTiles advances each entry once per call; on an entry's second step it
 * clears explodable tiles and chains bombs in the eight surrounding tiles, each adding more
 * entries. It also sets the camera shake and explosion sound from how much blew up and how near
 * g.krusty was. renderExplosions draws a frame for each live entry, and removeExplosionableTile
 * keeps g.explosionableTileArray in step with cleared tiles.
 */
using Snippets;
using System.Collections.Generic;
using System.Linq;

namespace TordeNo
{


    class ExplosionableTileSprite
    {
        public int x, y;
    }
    class ExplosionTile
    {
        /// <summary>
        /// iniMili is the time the entry was added, and 0 marks it for removal at the end of
        /// processExplosionTiles. explosionStatus counts the steps taken so far.
        /// </summary>
        public int x, y, iniMili;
        public int explosionStatus;
    }
    class Explosion
    {
        static List<ExplosionTile> explosionTileList = new List<ExplosionTile>();

        static public void resetExplosionTiles()
        {
            Explosion.explosionTileList.Clear();
        }

        static public void addTileToExplosion(int x, int y)
        {
            ExplosionTile et = new ExplosionTile();
            et.x = x;
            et.y = y;
            et.iniMili = g.tordeNoTime.totalMilis;
            et.explosionStatus = 0;
            explosionTileList.Add(et);

        }
        /// <summary>
        /// Adds one entry for each of the 12 tile offsets around the bomb tile. The 999 pair only
        /// ends the table.
        /// </summary>
        static public void addTileFromBombExplosion(int x, int y)
        {
            int[] desp = {
                        0,0,
                        -1,0,
                        -2,0,
                        -1,-1,
                        -2,-2,
                        -2,-3,
                        -1,-3,
                        0,-3,
                        1,-3,
                        1,-2,
                        1,-1,
                        1,0,
                        999,999};

            int idx = 0;
            for (; ; )
            {
                int dx = desp[idx * 2];
                int dy = desp[idx * 2 + 1];
                if (dx == 999)
                {
                    break;
                }
                addTileToExplosion(x + dx, y + dy);
                idx++;

            }
        }

        /// <summary>
        /// Returns the map tiles under the given tile cell whose property 14 is set. The cell is
        /// 2048 units square, since positions use 2048 units per tile.
        /// </summary>
        static List<TileListItem> getExplotableTileList(int x, int y)
        {
            List<TileListItem> rv = new List<TileListItem>();
            List<TileListItem> lt = g.map.getTileList(x << 11, y << 11, 2048, 2048, false);
            if (lt.Count() == 0) return rv;

            for (int i = 0; i < lt.Count(); i++)
            {
                TileListItem tli = lt[i];
                uint prop = g.map.layerList[tli.nLayer].getTileProperty(tli.posX, tli.posY, 14);
                if (prop != 0)
                {
                    rv.Add(lt[i]);
                }
            }

            return rv;
        }

        static int explFrame = 0;
        /// <summary>
        /// Offset pairs for the eight tiles around an entry, the centre excluded.
        /// </summary>
        static int[] idxList = { -1, -1,  0, -1, 1, -1, -1, 0,  1, 0, -1, 1,  0, 1, 1, 1 };
        public static void processExplosionTiles()
        {
            // With nothing left to explode, the frame counter and shake are reset, so the next
            // explosion starts shaking and sounding on its first frame.
            if (explosionTileList.Count() == 0)
            {
                explFrame = 0;
                g.explosionCameraShakeAmplitude = 0;
                return;
            }




            int ntileExploted = 0;
            int minDist = 999999999;
            for (int i = 0; i < explosionTileList.Count(); i++)
            {
                // Entries added in this same millisecond wait for a later call. This also covers
                // entries appended during this loop, which the loop reaches because it rereads
                // Count each time.
                if (explosionTileList[i].iniMili == g.tordeNoTime.totalMilis)
                {
                    continue;
                }
                explosionTileList[i].explosionStatus++;
                if (explosionTileList[i].explosionStatus > 7)
                {
                    explosionTileList[i].iniMili = 0; //Expire!
                }
                // Each entry affects its neighbours only once, on its second step. Each tile
                // cleared or bomb set off adds a new entry there, so chains spread one ring every
                // few calls.
                if (explosionTileList[i].explosionStatus == 2)
                {
                    //Remove sand arround
                    for (int j = 0; j < 8; j++)
                    {
                        int dx = idxList[j * 2];
                        int dy = idxList[j * 2 + 1];
                        List<TileListItem>  lt = getExplotableTileList(explosionTileList[i].x + dx, explosionTileList[i].y + dy);
                        for (int h = 0; h < lt.Count(); h++)
                        {
                            TileListItem tli = lt[h];
                            TileData td = new TileData();
                            td.bmpID = 255; //Empty tile
                            g.map.layerList[tli.nLayer].setTile(tli.posX, tli.posY, td); //Delete
                            addTileToExplosion(explosionTileList[i].x + dx, explosionTileList[i].y + dy);
                            removeExplosionableTile(tli.posX, tli.posY);
                            ntileExploted++;
                            // Manhattan distance in tiles between g.krusty and the cleared tile;
                            // the smallest one over this call sets the loudness below.
                            int distToK = System.Math.Abs((g.krusty.x >> 11) - tli.posX) + System.Math.Abs((g.krusty.y >> 11) - tli.posY);
                            if (distToK < minDist) minDist = distToK;
                        }

                        //Check for bombs
                        int x = explosionTileList[i].x + dx;
                        int y = explosionTileList[i].y + dy;
                        List<GameObject> lgo = gt.getObjectListAt(x << 11, y << 11, (x + 1) << 11, (y + 1) << 11);
                        if (lgo.Count() > 0)
                        {
                            for (int ii = 0; ii < lgo.Count(); ii++)
                            {
                                if (lgo[ii].objType == ObjectType.BOMB)
                                {
                                    g.gameObjectList.Remove(lgo[ii]);
                                    addTileToExplosion(lgo[ii].x >> 11, lgo[ii].y >> 11);
                                    ntileExploted++;
                                    g.nBombsExplodedThisLevel++;
                                }
                            }
                        }

                    }
                }
            }

            // Sound and shake update when the counter is a multiple of 8. After that the counter
            // restarts at rand & 3 and is incremented, so the next update comes 5 to 8 calls
            // later.
            if ((explFrame & 7) == 0)
            {

                // For example, 3 tiles cleared at 10 tiles from g.krusty give (64 - 10) * 3 = 162.
                // If nothing exploded, minDist is still huge, so 64 minus it goes below 8 and is
                // raised to 8, and the amplitude is then raised to 32.
                minDist = 64 - minDist;
                if (minDist < 8) minDist = 8;
                int amplitude = ntileExploted * minDist;
                if (amplitude > 255) amplitude = 255;
                if (amplitude < 32) amplitude = 32;
                Sound.playSfx(g.sfx.soundExplosion1, amplitude/255f);
                g.explosionCameraShakeAmplitude = amplitude;
                explFrame = cpp.rand() & 3;
            }
            explFrame++;


            // Removal walks backwards so that RemoveAt does not shift entries not yet checked.
            for (int i = explosionTileList.Count - 1; i >= 0; i--)
            {
                if (explosionTileList[i].iniMili == 0)
                {
                    explosionTileList.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// Each frame index covers two steps of explosionStatus, and -1 means no frame.
        /// </summary>
        readonly static int[] explTile = { 11, 12, 13, 32, 33, -1, -1, -1, -1, -1 };

        /// <summary>
        /// Draws into g.gameSpriteBatch, which the caller must have begun.
        /// </summary>
        public static void renderExplosions()
        {
            for (int i = 0; i < explosionTileList.Count; i++)
            {
                int currFrame = explTile[explosionTileList[i].explosionStatus / 2];
                if (currFrame == -1)
                {
                    // A -1 frame ends the whole loop, not only this entry, so entries after it are
                    // not drawn.
                    return;
                }
                Microsoft.Xna.Framework.Vector2 sc = g.game.gameToScreen(new Microsoft.Xna.Framework.Vector2(explosionTileList[i].x * 8, explosionTileList[i].y * 8), true);
                int xPos = (int)sc.X + 4;
                int yPos = (int)sc.Y + 4;

                g.mspMan.render(g.gameSpriteBatch, gt.getObjectsMSP(), currFrame, xPos, yPos);
            }
        }

        /// <summary>
        /// Only the first matching entry is cleared, and its slot is left null rather than removed,
        /// so the array keeps its length.
        /// </summary>
        public static void removeExplosionableTile(int x, int y)
        {
            if (g.explosionableTileArray == null) return;
            for (int i = 0; i < g.explosionableTileArray.Length; i++)
            {
                if (g.explosionableTileArray[i] != null && g.explosionableTileArray[i].x == x && g.explosionableTileArray[i].y == y)
                {
                    g.explosionableTileArray[i] = null;
                    return;
                }
            }
        }
    }
}
