/*
 * Shows one short hint box near the top centre of the screen, picked from competing candidates by
 * priority. generateGameMessages looks at the objects around the player and calls
 * addMessageToQueue with a priority for each hint that applies. notifySpecialMessages handles
 * NOTIFY objects, and renderMessages draws whichever message survived. The text, its priority and
 * the millisecond it was set are kept in three static fields. A message is drawn only within 250
 * ms of being set, so a hint vanishes soon after its condition stops being reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets;


namespace TordeNo
{
    static class IngameMessage
    {
        static string currentMessage;
        static int currentPreference;
        static int messageSetMili;

        public static void resetMessageSystem()
        {
        }

        /// <summary>
        /// Within the same millisecond, a lower priority cannot replace a higher one, while an
        /// equal or higher priority does. A message from an earlier millisecond is always replaced.
        /// For example, the level-1 grab hint (priority 1) is dropped when it comes after a bomb
        /// hint (50) in the same tick.
        /// </summary>
        public static void addMessageToQueue(int preferencia, string message)
        {
            if (messageSetMili == g.tordeNoTime.totalMilis && preferencia < currentPreference)
                return; // Mantinc el missatge que n'hi ha fins que caduqui

            currentMessage = message;
            messageSetMili = g.tordeNoTime.totalMilis;
            currentPreference = preferencia; 
        }

        public static void renderMessages()
        {
            if (currentMessage == null)
                return;

            // Messages older than 250 ms are hidden but kept; a new addMessageToQueue call brings
            // the box back.
            if (g.tordeNoTime.totalMilis - messageSetMili > 250)
                return;

            int maximumWidth = 0;

            // The box width follows the widest line, and each line adds 20 pixels of height.
            string[] lines = currentMessage.Split('\n');

            for (int i = 0; i < lines.Length; i++)
            {
                int width = g.ingameFont.getTextWidth(lines[i]);

                if (width > maximumWidth)
                    maximumWidth = width;

            }

            int dx = g.gameWidth / 2;
            int dy = 100;

            // Aquest fa més petit... i el que ha de quedar marcat és el gran

            Rectangle r = new Rectangle(dx - (maximumWidth)/2 - 16, dy-16, maximumWidth+32, 32 + (lines.Length)  * 20);
            // r is the outer blue frame and r2 the black panel drawn over it, which leaves an
            // 8-pixel blue border. With a widest line of 100 and two lines, r is 132 by 72 at
            // dy-16 and r2 is 116 by 56 at dy-8.
            Rectangle r2 = new Rectangle(dx - (maximumWidth) / 2 - 8, dy - 8, maximumWidth + 16, 16 + (lines.Length) * 20);

            
            RectangleDrawer.draw(g.guiSpriteBatch,r , Color.Blue, -1);
            RectangleDrawer.draw(g.guiSpriteBatch, r2, Color.Black, -1);

            for (int i = 0; i < lines.Length; i++)
            {
                g.ingameFont.print(g.guiSpriteBatch, dx, 2 + dy + i * 20, lines[i], PrintFlags.Centered);
            }
        }

        public static void notifySpecialMessages(GameObject obj)
        {
            if (obj.objType != ObjectType.NOTIFY)
                return;


            // messageNotify picks the text. The fragile-wall hint shows only while no bomb has
            // exploded in the level, and other values add nothing.
            int index = obj.messageNotify;

            switch (index)
            {
                case 1:
                    if (g.nBombsExplodedThisLevel == 0)
                        addMessageToQueue(20, "This wall seems to be\nvery fragile");
                    break;
                case 2:
                    addMessageToQueue(20, "Bring the ducks near the\negg in order to obtain\nextra items.");
                    break;
            }
        }

        public static void generateGameMessages()
        {

            // First pass: objects inside a box as wide as the player, spanning from its y to y+16.
            List<GameObject> islaAtRoof = gt.getObjectListAt(g.krusty.x - g.krusty.width / 2, g.krusty.y, g.krusty.x + g.krusty.width / 2, g.krusty.y+16);
            
            
            for (int i = 0; i < islaAtRoof.Count(); i++)
            {
                GameObject go = islaAtRoof[i];

                // On level 1, every object found adds the grab hint at priority 1, so any
                // priority-50 hint in the same tick wins over it.
                if (g.currentLevel == 1)
                    addMessageToQueue(1, "Press GRAB to grab\nthe object");

                // PRIORITAT #50 Tota iterrel on el protagonista esta de peu

                switch (go.objType)
                {
                    case ObjectType.BOMB:
                        // Sequences 0 and 3 get the activate text; any other sequence gets the
                        // deactivate text.
                        if (go.nSeq == 3 || go.nSeq == 0)
                            addMessageToQueue(50, "Press ACTION to activate\nthis bomb");
                        else
                            addMessageToQueue(50, "Press ACTION to\ndeactivate");
                        break;

                    case ObjectType.TELEPORT:
                        addMessageToQueue(50, "Press ACTION to activate\nthe teleporter");
                        break;

                    case ObjectType.SWITCH:

                        // Only a switch in status 0 gives a hint, and the door colour it controls
                        // picks the wording.
                        if (go.switchStatus == 0)
                        {
                            switch (go.switchObjectType)
                            {
                                case ObjectType.DOOR_BLUE:
                                    addMessageToQueue(50, "Press ACTION to open\nblue doors");
                                    break;
                                case ObjectType.DOOR_RED:
                                    addMessageToQueue(50, "Press ACTION to open\nred doors");
                                    break;
                                case ObjectType.DOOR_GREEN:
                                    addMessageToQueue(50, "Press ACTION to open\ngreen doors");
                                    break;

                                default:
                                    addMessageToQueue(50, "Press ACTION to activate\nthe switch");
                                    break;
                            }
                        }
                        break;

                    case ObjectType.SHOP:

                        // There is no shop hint while the shop is open. Otherwise the message
                        // depends on whether the player carries something and whether any items
                        // remain.
                        if (g.shopMode)
                            break;

                        if (g.krusty.maleta == null)
                        {
                            if (g.shopObjectList.Count() > 0)
                            {
                                addMessageToQueue(50, "Press ACTION to enter\nthe shop");
                            }
                            else
                            {
                                addMessageToQueue(50, "The shop is closed");
                            }
                        }
                        else
                        {
                            addMessageToQueue(50, "You can't enter the shop\nwhile carrying an object");
                        }
                        break;

                    case ObjectType.NOTIFY:
                        notifySpecialMessages(go); break;
                       
                }
            }


            // Algo anima para krusty
            if (g.krusty.dir == -1)
            {
                // Second pass: a band 1536 units (24*64) long and 1024 high, ending at the
                // player's y, on the side the player faces. dir -1 looks toward smaller x.
                islaAtRoof = gt.getObjectListAt(g.krusty.x - g.krusty.width / 2-24*64, g.krusty.y - 1024, g.krusty.x - g.krusty.width / 2, g.krusty.y);
            }
            else
            {
                islaAtRoof = gt.getObjectListAt(g.krusty.x+g.krusty.width/2, g.krusty.y - 1024, g.krusty.x + g.krusty.width / 2 + 24*64, g.krusty.y);
            }

            for (int i = 0; i < islaAtRoof.Count; i++)
            {
                GameObject go = islaAtRoof[i];

                switch (go.objType)
                {
                    case ObjectType.PEDRA_NO_AGAFABLE:
                        if (g.krusty.nSeq == 0 || g.krusty.nSeq == 1) // Parat o caminant
                        {
                            // The kick hint uses priority 30, below the priority-50 hints of the
                            // first pass.
                            addMessageToQueue(30, "Press ACTION to kick\nthe stone");
                        }
                        break;
                }
            }


        }
    }
}
