/*
 * Draws on-screen tutorial hints over the game view, only for levels 1, 6 and 9, with draw
 * choosing the level function. The three level functions share the static status and statusTimer
 * fields, which init resets. Levels 1 and 9 advance status as the player completes steps, while
 * level 6 cycles it on a timer. Positions are given in game coordinates and converted with
 * gameToScreen, so arrows and text follow the view, and the hint text blinks with the game clock.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Input.Touch;
using Snippets;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

using Microsoft.Xna.Framework.Storage;
using Android.App;
using TordeNo.Gui;



namespace TordeNo
{
    static class Tutorial
    {
        /// <summary>
        /// The tutorial step, shared by all levels. A level starts from whatever value is left here
        /// unless init has run.
        /// </summary>
        static int status = 0;
        static int statusTimer = 0;

        static public void init()
        {
            status = 0;
            statusTimer = 0;
        }

        static bool flashingTextActive()
        {
            // Text is visible for the first 751 ms of every second (0 to 750) and hidden for the
            // rest.
            int mili = g.tordeNoTime.totalMilis % 1000;

            if (mili > 750)
                return false;
            else
                return true;
        }

        static void drawArrow(Vector2 vdst,float zoom = 1f,bool flip=false)
        {
            // The arrow's source region in the miscButtons texture is scaled by zoom at the
            // destination; zoom 1.3 gives 137 by 89 pixels.
            Rectangle arrowRectangle = new Rectangle(146, 111, 106,69);
            Rectangle dstArrowRectangle = new Rectangle((int)vdst.X, (int)vdst.Y, (int)(arrowRectangle.Width*zoom), (int)(arrowRectangle.Height*zoom));

            // flip mirrors the arrow horizontally so it points the other way.
            if (flip)
                g.gameSpriteBatch.Draw(g.img.miscButtons, dstArrowRectangle, arrowRectangle, Color.White, 0, Vector2.Zero, SpriteEffects.FlipHorizontally, 0);
            else
                g.gameSpriteBatch.Draw(g.img.miscButtons, dstArrowRectangle, arrowRectangle, Color.White);
        }

        static public void drawLevel1(TordeNoTime kgt)
        {


         

            // Logica mostrar intermitecia

            if (status == 0 && g.krusty.maleta != null)
            {
                // Step 1 starts once the player carries an object.
                status = 1;
            }

            // Step 2 needs all rats out and no ducks left. Steps never go back.
            if (status == 1 && g.allRatsOut && g.duckList.Count() == 0)
            {
                status = 2;
            }

            g.ingameFont.setScale(0.7f, 0.7f);

            Vector2 v;

            if (status == 0)
            {
                v = g.game.gameToScreen(new Vector2(475, 250), true);
                drawArrow(v);

                // Text
                v = g.game.gameToScreen(new Vector2(475, 250 + 25), true);

                if (flashingTextActive())
                {
                    g.ingameFont.print(g.gameSpriteBatch, (int)v.X, (int)v.Y, "WALK OVER", PrintFlags.Scale);
                    g.ingameFont.print(g.gameSpriteBatch, (int)v.X, (int)v.Y + 16, "THIS BLOCK", PrintFlags.Scale);
                }
            }

            if (status == 1)
            {
                v = g.game.gameToScreen(new Vector2(462, 250 + 65), true);
                drawArrow(v, 1.3f);

                // Text
                v = g.game.gameToScreen(new Vector2(422, 250 + 55), true);

                if (flashingTextActive())
                {
                    g.ingameFont.print(g.gameSpriteBatch, (int)v.X, (int)v.Y, "DROP BLOCK", PrintFlags.Scale);
                    g.ingameFont.print(g.gameSpriteBatch, (int)v.X, (int)v.Y + 16, "HERE", PrintFlags.Scale);

                }

                // Step 1 also adds a smaller label for the duck exit at half scale, which does not
                // blink.
                v = g.game.gameToScreen(new Vector2(602, 250 + 85), true);
                drawArrow(v, 0.5f);

                g.ingameFont.setScale(0.5f, 0.5f);

                v = g.game.gameToScreen(new Vector2(602, 250 + 75), true);
                g.ingameFont.print(g.gameSpriteBatch, (int)v.X, (int)v.Y, "DUCK EXIT", PrintFlags.Scale);


            }

            if (status == 2)
            {
                v = g.game.gameToScreen(new Vector2(342, 255), true);
                // Flipped, unlike the arrows of steps 0 and 1.
                drawArrow(v, 1, true); // Flip

                // Text
                v = g.game.gameToScreen(new Vector2(422, 255 + 30), true);

                if (flashingTextActive())
                {
                    g.ingameFont.print(g.gameSpriteBatch, (int)v.X, (int)v.Y, "GO BACK", PrintFlags.Scale);
                    g.ingameFont.print(g.gameSpriteBatch, (int)v.X, (int)v.Y + 16, "TO START", PrintFlags.Scale);

                }
            }

        }

        static public void drawLevel6(TordeNoTime kgt)
        {


            // Time since the last change. Each time it passes 2000 ms the step moves on, wrapping
            // from 2 back to 0, so each of the three captions shows for two seconds. After init,
            // the first change comes once the clock passes 2000.
            int timer = kgt.totalMilis - statusTimer;

            if (timer > 2000)
            {
                status++;
                if (status > 2)
                    status = 0;

                statusTimer = kgt.totalMilis;
            }

            g.ingameFont.setScale(0.7f, 0.7f);

            Vector2 v1 = g.game.gameToScreen(new Vector2(442, 365), true);
            Vector2 v2 = g.game.gameToScreen(new Vector2(582, 455), true);

            // A black panel spans game coordinates (442,365) to (582,455), 140 by 90 units before
            // conversion, behind the captions.
            RectangleDrawer.draw(g.gameSpriteBatch, new Rectangle((int)v1.X, (int)v1.Y, (int)(v2.X - v1.X), (int)(v2.Y - v1.Y)), Color.Black);

            Vector2 v;

            if (status == 0)
            {
                v = g.game.gameToScreen(new Vector2(447, 375), true);


                g.ingameFont.print(g.gameSpriteBatch, (int)v.X, (int)v.Y, "MAKE A ", PrintFlags.Scale);
                g.ingameFont.print(g.gameSpriteBatch, (int)v.X, (int)v.Y + 16, "LADDER:", PrintFlags.Scale);


            }

            if (status == 1)
            {

                v = g.game.gameToScreen(new Vector2(447, 375), true);


                g.ingameFont.print(g.gameSpriteBatch, (int)v.X, (int)v.Y, "1 - WALK TO", PrintFlags.Scale);
                g.ingameFont.print(g.gameSpriteBatch, (int)v.X, (int)v.Y + 16, "THE EDGE", PrintFlags.Scale);

            }

            if (status == 2)
            {

                v = g.game.gameToScreen(new Vector2(447, 375), true);


                g.ingameFont.print(g.gameSpriteBatch, (int)v.X, (int)v.Y, "2 - DROP", PrintFlags.Scale);
                g.ingameFont.print(g.gameSpriteBatch, (int)v.X, (int)v.Y + 16, "THE BLOCK", PrintFlags.Scale);


            }

            v = g.game.gameToScreen(new Vector2(547, 450), true);

            // Draws sprite 0 of the object sprite set at (547,450) as part of the demonstration.
            g.mspMan.render(g.gameSpriteBatch, gt.getObjectsMSP(), 0, (int)v.X, (int)v.Y);

            // In step 2, a second object sprite is drawn at (563,434) and the player figure is
            // raised 16 units to 418.
            int krustyY = 434;

            if (status == 2)
            {
                krustyY -= 16;
            }


            if (status == 2)
            {
                v = g.game.gameToScreen(new Vector2(563, 434), true);

                g.mspMan.render(g.gameSpriteBatch, gt.getObjectsMSP(), 0, (int)v.X, (int)v.Y);
            }


            v = g.game.gameToScreen(new Vector2(559, krustyY), true);

            g.mspMan.render(g.gameSpriteBatch, g.krustyAnimation, 0, (int)v.X, (int)v.Y);

        }


        static public void drawLevel9(TordeNoTime kgt)
        {

            // Logica mostrar intermitencia

            if (status == 0)
            {

                // Step 1 starts as soon as any BOMB object exists in the level's object list.
                foreach (GameObject go in g.gameObjectList)
                {
                    if (go.objType == ObjectType.BOMB)
                    {
                        status = 1;
                    }

                }

            }

            if (status == 1)
            {
                // Step 2 starts when the carried object is a bomb, and step 3 once an explosion
                // shakes the camera. Step 3 draws nothing.
                if (g.krusty.maleta != null && g.krusty.maleta.objType==ObjectType.BOMB)
                    status = 2;
            }

            if (status == 2)
            {
                if (g.explosionCameraShakeAmplitude != 0)
                    status = 3;
            }

            g.ingameFont.setScale(0.7f, 0.7f);

            Vector2 v;

            // Steps 0 and 1 use the same arrow and text position and differ only in their words.
            if (status == 0)
            {
                v = g.game.gameToScreen(new Vector2(205, 330), true);
                drawArrow(v, 1f, true);

                // Text
                v = g.game.gameToScreen(new Vector2(305, 330 + 30), true);

                if (flashingTextActive())
                {
                    g.ingameFont.print(g.gameSpriteBatch, (int)v.X, (int)v.Y, "BRING THE", PrintFlags.Scale);
                    g.ingameFont.print(g.gameSpriteBatch, (int)v.X, (int)v.Y + 16, "DUCKS HERE", PrintFlags.Scale);
                }
            }

            if (status == 1)
            {
                v = g.game.gameToScreen(new Vector2(205, 330), true);
                drawArrow(v, 1f, true);

                // Text
                v = g.game.gameToScreen(new Vector2(305, 330 + 30), true);

                if (flashingTextActive())
                {
                    g.ingameFont.print(g.gameSpriteBatch, (int)v.X, (int)v.Y, "GRAB THE ", PrintFlags.Scale);
                    g.ingameFont.print(g.gameSpriteBatch, (int)v.X, (int)v.Y + 16, "BOMB", PrintFlags.Scale);
                }

            }

            if (status == 2)
            {
                v = g.game.gameToScreen(new Vector2(522, 435), true);
                drawArrow(v);

                // Text
                v = g.game.gameToScreen(new Vector2(442, 435 - 10), true);

                if (flashingTextActive())
                {
                    g.ingameFont.print(g.gameSpriteBatch, (int)v.X, (int)v.Y, "DROP & ACTIVATE ", PrintFlags.Scale);
                    g.ingameFont.print(g.gameSpriteBatch, (int)v.X, (int)v.Y + 16, "THE BOMB ", PrintFlags.Scale);
                }
            }

        }

        static public void draw(TordeNoTime kgt)
        {
            // Levels other than 1, 6 and 9 have no tutorial, so nothing is drawn.
            if (g.currentLevel == 1)
            {
                drawLevel1(kgt);
            }



            if (g.currentLevel == 6)
            {
                drawLevel6(kgt);
            }


            if (g.currentLevel == 9)
            {
                drawLevel9(kgt);
            }
        }
    }
}
