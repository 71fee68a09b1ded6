/*
 * Builds a static list of doors for the level, then each frame opens or closes each door and draws
 * it. scanLevel must run first, because it creates the list; it fills it from door objects in
 * Egypt levels or from pairs of marker tiles in spaceship levels. renderAllDoors then calls live
 * and render on every door in turn. live moves openAmount between 0 and longitudPorta when
 * g.krusty or a duck comes near, and plays the door sound when the direction changes. The render
 * methods turn that value into a scissor-clipped strip of sprites or a shifted sprite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Media;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Android.Util;
using Snippets;

namespace TordeNo
{
    class Door
    {
        /// <summary>
        /// Squared distances, so they can be compared with getDistanceToObjectSQR without a square
        /// root: within 96 a door is triggered and its sound plays at full level, and from 320 on
        /// the sound is silent.
        /// </summary>
        const int DISTANCIA_OPERTURA = 96*96;
        const int DISTANCIA_OPERTURA_NO_SOUND = 320 * 320;

        /// <summary>
        /// Scissor testing has to be on in this state, or the ScissorRectangle set in the spaceship
        /// renderers would not clip anything.
        /// </summary>
        public RasterizerState rasterizerStateWithScissors = new RasterizerState { ScissorTestEnable = true, CullMode = CullMode.None };
        /// <summary>
        /// Stays null until scanLevel calls initialize, so renderAllDoors must not run before a
        /// level is scanned.
        /// </summary>
        static List<Door> doorList;
        int x1, y1, x2, y2;
        int dir;
        /// <summary>
        /// openAmount and longitudPorta use the same scale; for spaceship doors it is tiles * 4096,
        /// and shifting right by 9 gives pixels (8 per tile). flancApertura is 1 after the last
        /// change went up and 0 after it went down, so the sound plays once per change.
        /// </summary>
        int openAmount, longitudPorta, flancApertura;

        /// <summary>
        /// Egypt doors hold only the one door object they were built from; spaceship doors hold
        /// between 1 and 6 objects found between their two marker tiles.
        /// </summary>
        List<GameObject> controlledDoorObjectList = new List<GameObject>();

        private static void initialize()
        {
            doorList = new List<Door>();
        }

        public static void renderAllDoors()
        {
            for (int i = 0; i < doorList.Count(); i++)
            {
                doorList[i].live();
                doorList[i].render();
            }
        }

        /// <summary>
        /// Clamps the rectangle to the game area in game pixels, then scales it to screen pixels by
        /// screenWidth / gameWidth. The same ratio is used for both axes. For example, with
        /// gameWidth 480 and screenWidth 1440 (ratio 3), the rectangle (-10, 5, 50, 20) is clamped
        /// to x 0..40 and y 5..25, and becomes (0, 15, 120, 60).
        /// </summary>
        Rectangle clipRectangleToGameWindow(Rectangle rect)
        {
            // Clip rect to game window
            int x1 = rect.X;
            int y1 = rect.Y;
            int x2 = rect.X + rect.Width;
            int y2 = rect.Y + rect.Height;
            float ratio = (float)g.screenWidth / (float)g.gameWidth;
            if (x1 < 0) x1 = 0;
            if (y1 < 0) y1 = 0;
            if (x2 >= g.gameWidth) x2 = g.gameWidth;
            if (y2 >= g.gameHeight) y2 = g.gameHeight;
            // A rectangle that lies wholly outside the game area collapses to an empty one here
            // rather than getting a negative size.
            if (x1 >= x2) return new Rectangle(0, 0, 0, 0);
            if (y1 >= y2) return new Rectangle(0, 0, 0, 0);

            x1 = (int)((float)x1 * ratio);
            x2 = (int)((float)x2 * ratio);
            y1 = (int)((float)y1 * ratio);                
            y2 = (int)((float)y2 * ratio);

            return new Rectangle(x1, y1, x2 - x1, y2 - y1);
        }

        /// <summary>
        /// Draws a horizontal door as a row of sprites every two tiles, with a scissor rectangle
        /// whose width is the part still closed. As openAmount grows, the visible strip shrinks
        /// from its far end.
        /// </summary>
        private void renderHorizontalSpaceship()
        {
            // Returns at once if the door has no objects, because the sprite choice below reads
            // the first one.
            if (controlledDoorObjectList.Count() == 0) return;
            GTools.beginGameSpriteBatch(rasterizerStateWithScissors);
            int x, y, rp, xp, yp, pal;
            Vector2 xy = g.game.gameToScreen(new Vector2(x1 * 8, y1 * 8), false);
            x = (int)xy.X;
            y = (int)xy.Y;

            // Gives the closed length in pixels. For example, a 6-tile door has longitudPorta
            // 24576; when openAmount is 12288 this is (24576 - 12288) >> 9 = 24 pixels.
            int longitudActual = (longitudPorta - openAmount) >> 9;
            int yDespl = 16;
            Vector2 xy2 = g.game.gameToScreen(new Vector2(x1 * 8 + longitudActual, y1 * 8 + yDespl), false);
            int x2 = (int)xy2.X;
            int y2 = (int)xy2.Y;


            // Frame 36 is used by default; doors whose first object is DOOR_RED use frame 38.
            rp = 36;
            if (controlledDoorObjectList[0].objType == ObjectType.DOOR_RED) rp += 2;
            Rectangle scissorRect = new Rectangle(x, y, x2 - x, y2 - y);
            scissorRect = clipRectangleToGameWindow(scissorRect);
            
            // This clip only works because the batch was begun with rasterizerStateWithScissors.
            g.GraphicsDevice.ScissorRectangle = scissorRect;

            xy = g.game.gameToScreen(new Vector2(x1 * 8, y1 * 8), true);
            x = (int)xy.X;
            y = (int)xy.Y;
            // The loop runs over the tile span given by the fields x2 - x1, not over the local x2,
            // and steps 2 tiles (16 pixels) per sprite.
            for (xp = 0; xp < (this.x2 - x1); xp += 2)
            {
                // Brightness pulses over 2048 ms: (totalMilis & 2047) gives 0..2047, its distance
                // from 1024 gives 0..1024, and >> 3 plus 128 gives 128..256. For example, at 1536
                // ms into the cycle the value is 512 >> 3 + 128 = 192.
                pal = g.tordeNoTime.totalMilis & 2047;
                pal = Math.Abs(1024 - pal);
                pal = (pal >> 3) + 128;
                g.mspMan.render(g.gameSpriteBatch, g.objects1Anim, rp, x + (xp * 8), y, 0, false, pal);
            }

            g.gameSpriteBatch.End();
        }

        /// <summary>
        /// The vertical version of renderHorizontalSpaceship: the scissor rectangle is 16 pixels
        /// wide and the closed length is its height. Sprites are stacked down the field span y2 -
        /// y1, using frame 35, or 37 for red doors.
        /// </summary>
        private void renderVerticalSpaceship()
        {
            if (controlledDoorObjectList.Count() == 0) return;
            GTools.beginGameSpriteBatch(rasterizerStateWithScissors);
            int x, y, yp, rp, xp, pal;
            Vector2 xy = g.game.gameToScreen(new Vector2(x1 * 8, y1 * 8), false);
            x = (int)xy.X;
            y = (int)xy.Y;

            int xDespl = 16;
            int longitudActual = (longitudPorta - openAmount) >> 9;
            Vector2 xy2 = g.game.gameToScreen(new Vector2(x1 * 8 + xDespl, y1 * 8 + longitudActual), false);
            int x2 = (int)xy2.X;
            int y2 = (int)xy2.Y;

            rp = 35;
            if (controlledDoorObjectList[0].objType == ObjectType.DOOR_RED) rp += 2;
            Rectangle scissorRect = new Rectangle(x, y, x2 - x, y2 - y);
            scissorRect = clipRectangleToGameWindow(scissorRect);

            g.GraphicsDevice.ScissorRectangle = scissorRect;

            xy = g.game.gameToScreen(new Vector2(x1 * 8, y1 * 8), true);
            x = (int)xy.X;
            y = (int)xy.Y;
            for (yp = 0; yp < (this.y2 - y1); yp += 2)
            {
                pal = g.tordeNoTime.totalMilis & 2047;
                pal = Math.Abs(1024 - pal);
                pal = (pal >> 3) + 128;
                g.mspMan.render(g.gameSpriteBatch, g.objects1Anim, rp, x, y + (yp * 8), 0, false, pal);
            }

            g.gameSpriteBatch.End();
        }
        /// <summary>
        /// Egypt doors draw one sprite from objects2Anim. The sprite is raised by openAmount
        /// &gt;&gt; 8 pixels: 0 when shut, up to 48 when openAmount reaches 12288. There is no
        /// empty-list check, but every Egypt door is built with exactly one object.
        /// </summary>
        private void renderVerticalEgypt()
        {
            GTools.beginGameSpriteBatch(null);


            int x, y, rp;
            Vector2 xy = g.game.gameToScreen(new Vector2(x1 * 8, y1 * 8), false);
            x = (int)xy.X;
            y = (int)xy.Y;

            int yDespl = 16;
            int longitudActual = (longitudPorta * 3 - openAmount) >> 9;
            Vector2 xy2 = g.game.gameToScreen(new Vector2(x1 * 8 + yDespl, y1 * 8 + longitudActual), false);


            rp = 35;
            if (controlledDoorObjectList[0].objType == ObjectType.DOOR_RED) rp += 2;
            xy = g.game.gameToScreen(new Vector2(x1 * 8, y1 * 8), true);
            x = (int)xy.X;
            y = (int)xy.Y;


            g.mspMan.render(g.gameSpriteBatch, g.objects2Anim, rp, x, y - (openAmount >>8), 0, false, 255);

            g.gameSpriteBatch.End();
        }

        /// <summary>
        /// dir is 1 only for horizontal spaceship doors; every Egypt door goes to
        /// renderVerticalEgypt whatever its dir.
        /// </summary>
        private void render()
        {
            if (g.isSpaceship)
            {
                if (dir == 1)
                {
                    renderHorizontalSpaceship();
                }
                else
                {
                    renderVerticalSpaceship();
                }
            }
            else
            {
                renderVerticalEgypt();
            }
        }

        /// <summary>
        /// Rebuilds the door list from scratch, so doors from an earlier level are dropped.
        /// </summary>
        public static void scanLevel()
        {
            initialize();
            if (g.isSpaceship)
            {
                scanLevelSpaceship();
            }
            else
            {
                scanLevelEgypt();
            }
        }

        /// <summary>
        /// Makes one door for each DOOR_RED or DOOR_BLUE object, 1 tile wide and 2 tiles tall, with
        /// a travel of 12288.
        /// </summary>
        static void scanLevelEgypt()
        {
            for (int i = 0; i < g.gameObjectList.Count(); i++)
            {
                if (g.gameObjectList[i].objType == ObjectType.DOOR_RED || g.gameObjectList[i].objType == ObjectType.DOOR_BLUE)
                {
                    Door d = new Door();
                    d.dir = 0;
                    // Object positions use 2048 units per tile, so shifting right by 11 gives the
                    // tile coordinate.
                    d.x1 = (g.gameObjectList[i].x >> 11);
                    d.x2 = (g.gameObjectList[i].x >> 11) + 1;
                    d.y1 = (g.gameObjectList[i].y >> 11);
                    d.y2 = (g.gameObjectList[i].y >> 11) + 2;
                    d.longitudPorta = 12288;

                    d.controlledDoorObjectList = new List<GameObject>();
                    d.controlledDoorObjectList.Add(g.gameObjectList[i]);
                    doorList.Add(d);
                }

            }
        }

        /// <summary>
        /// Scans every layer at even tile positions for tiles with property 16. Each one is
        /// classified by how far its tile row sits from the door-generator row. A start marker is
        /// paired with the nearest end marker to its right or below; the door spans both markers,
        /// and the objects between them are attached to it.
        /// </summary>
        static void scanLevelSpaceship()
        {
            int infoDoorGenIdx = g.infoDoorGeneratorIndex;
            // The high byte of the index is the tile row of the generator graphics; the rows of
            // the tile found are compared with it.
            int b_infoDoorGenY = g.infoDoorGeneratorIndex >> 8;
            for (int i = 0; i < g.map.layerList.Count(); i++)
            {
                TileLayer l = g.map.layerList[i];
                for (int posY = 0; posY < l.sizeY; posY += 2)
                {
                    for (int posX = 0; posX < l.sizeX; posX += 2)
                    {
                        uint property = l.getTileProperty(posX, posY, 16);
                        if (property != 0)
                        {
                            TileData t = l.getTileAt(posX, posY);
                            // Integer division truncates, so row offsets 0 and 1 give type 0, 4
                            // and 5 give type 2, and 6 and 7 give type 3.
                            int type = ((t.index >> 8) - b_infoDoorGenY) / 2;

                            Door d;
                            switch (type)
                            {
                                // Types 0 and 2 are end markers. They make no door themselves and
                                // are only looked for by the searches below.
                                case 0:
                                case 2:
                                    break;

                                // Type 3 starts a vertical door: the search walks down the same
                                // column in steps of 2 until it meets a type 0 marker.
                                case 3:
                                    int yAux = posY + 2;
                                    for (; yAux < l.sizeY; yAux += 2)
                                    {
                                        property = l.getTileProperty(posX, yAux, 16);
                                        if (property != 0)
                                        {
                                            t = l.getTileAt(posX, yAux);
                                            type = ((t.index >> 8) - b_infoDoorGenY) / 2;
                                            if (type==0)
                                            {
                                                break; //We found the end of the door
                                            }
                                        }
                                    }
                                    // If the search ran off the bottom of the layer without
                                    // finding an end marker, no door is made.
                                    if (yAux != l.sizeY)
                                    {
                                        d = new Door();
                                        d.dir = 0;
                                        d.x1 = posX;
                                        d.x2 = posX;
                                        d.y1 = posY;
                                        d.y2 = yAux+2;
                                        // The span includes both markers. For example, with posY
                                        // 10 and the end marker at yAux 16, y2 is 18 and
                                        // longitudPorta is (8 << 8) * 16 = 32768.
                                        d.longitudPorta = ((yAux + 2 - posY)<<8)*16;
                                        // Objects are looked for only in the one-tile-wide column
                                        // strictly between the start marker's two rows and the end
                                        // marker. Fewer than 1 or more than 6 ends the program
                                        // with the level and position.
                                        List<GameObject> controlledObjList = gt.getObjectListAt(posX << 11, (posY+2) << 11, (posX + 1) << 11, yAux << 11);
                                        if (controlledObjList.Count() > 6 || controlledObjList.Count()<=0)
                                        {
                                            Tools.forceExit(String.Format("Attached door problems {0},{1},{2}",g.currentLevel,posX,posY));
                                        }
                                        foreach(GameObject o in controlledObjList)
                                        {
                                            d.controlledDoorObjectList.Add(o);
                                        }
                                        doorList.Add(d);
                                    }
                                    break;
                                
                                // Every other type, including 1 and any negative value, starts a
                                // horizontal door whose search walks right until it meets a type 2
                                // marker.
                                default:
                                    int xAux = posX + 2;
                                    for (; xAux < l.sizeX; xAux += 2)
                                    {
                                        property = l.getTileProperty(xAux, posY, 16);
                                        if (property != 0)
                                        {
                                            t = l.getTileAt(xAux, posY);
                                            type = ((t.index >> 8) - b_infoDoorGenY) / 2;
                                            if (type == 2)
                                            {
                                                break; //We found the end of the door
                                            }
                                        }
                                    }
                                    if (xAux != l.sizeX)
                                    {
                                        d = new Door();
                                        d.dir = 1;
                                        d.x1 = posX;
                                        d.x2 = xAux + 2;
                                        d.y1 = posY;
                                        d.y2 = posY;
                                        d.longitudPorta = ((xAux + 2 - posX) << 8) * 16;
                                        // The horizontal equivalent of the vertical object search:
                                        // a one-tile-tall strip from posX + 2 up to xAux.
                                        List<GameObject> controlledObjList = gt.getObjectListAt((posX + 2) << 11, posY << 11, xAux << 11, (posY + 1) << 11);
                                        if (controlledObjList.Count() > 6 || controlledObjList.Count()<=0)
                                        {
                                            Tools.forceExit(String.Format("Attached door problems {0},{1},{2}",g.currentLevel,posX,posY));
                                        }
                                        foreach (GameObject o in controlledObjList)
                                        {
                                            d.controlledDoorObjectList.Add(o);
                                        }
                                        doorList.Add(d);
                                    }
                                    break;
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Plays the door sound at full level when charDst is within DISTANCIA_OPERTURA. Between
        /// that and DISTANCIA_OPERTURA_NO_SOUND, the level falls off linearly in squared distance,
        /// and beyond it nothing plays.
        /// </summary>
        void soPorta(int charDst)
        { 
            float pan;
            Microsoft.Xna.Framework.Audio.SoundEffect efx;

            if (g.isSpaceship) efx = g.sfx.soundDoor;
            else efx = g.sfx.soundDoor2;

            if (charDst <= DISTANCIA_OPERTURA)
            {
                pan = 1;
                Sound.playSfx(efx, pan); 
                return;
            }
            if (charDst < DISTANCIA_OPERTURA_NO_SOUND)
            {
                int totalDistance = DISTANCIA_OPERTURA_NO_SOUND - DISTANCIA_OPERTURA;
                // For example, charDst 56000 gives (102400 - 56000) / 93184, which is about 0.5.
                pan = (float)(DISTANCIA_OPERTURA_NO_SOUND - charDst) / totalDistance;
                Sound.playSfx(efx, pan);
            }
        }

        /// <summary>
        /// Runs once per frame for each door.
        /// </summary>
        private void live()
        {
            int charDst = -1;

            if (controlledDoorObjectList.Count() <= 0) return;
            // The door stays still while its first object is still in the game object list; it
            // starts to move only once that object has been removed.
            if (g.gameObjectList.Contains(controlledDoorObjectList[0]) == true) return;

            // Operator precedence makes this (x2 + x1) << 2, the midpoint of the tile span in
            // pixels. For example, tiles 10 to 16 give 104. In spaceship levels y is the y2 edge;
            // Egypt uses the vertical midpoint instead.
            int x = x2 + x1 << 2;
            int y = y2  << 3;
            if (g.isEgypt) y = y1 + y2  << 2;

            bool cerrarPorta = false;
            charDst = gt.getDistanceToObjectSQR(g.krusty, x, y);
            // While teleporting, the distance is forced past both thresholds, so g.krusty neither
            // triggers the door nor hears it. Ducks can still trigger it.
            if (g.krusty.teleportMode) charDst = 384 * 384;
            if (charDst < DISTANCIA_OPERTURA)
            {
                cerrarPorta = true;
            }
            else
            {  
                // A duck closer than the threshold also triggers the door. The sound below still
                // uses g.krusty's distance, so a door moved by a far-off duck may make no sound.
                int bestDist = charDst;
                foreach(GameObject duck in g.duckList)
                {
                    int idist = gt.getDistanceToObjectSQR(duck, x, y);
                    if (idist < bestDist)
                    {
                        bestDist = idist;
                    }

                    if (bestDist < DISTANCIA_OPERTURA)
                    {
                        cerrarPorta = true;
                        break;
                    }
                }

            }
            // Full travel takes 512 ms whatever the door length. For example, a 16 ms frame on a
            // 12288 door gives a delta of 16 * 12288 >> 9 = 384, so 32 frames are needed.
            int delta = (g.tordeNoTime.milisThisFrame * longitudPorta) >> 9;
            if (cerrarPorta == true)
            {
                openAmount += delta;
                if (openAmount > longitudPorta) openAmount = longitudPorta;
                // The sound plays only on the frame the direction changes, not every frame while
                // moving.
                if (flancApertura  == 0)
                {
                    soPorta(charDst);
                }
                flancApertura = 1;

            }
            else
            {
                openAmount -= delta;
                if (openAmount < 0) openAmount = 0;
                if (flancApertura == 1)
                {
                    soPorta(charDst);
                }
                flancApertura = 0;
            }
        }
    }
}
