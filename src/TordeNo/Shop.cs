/*
 * Runs the in-game shop as a small state machine in g.shopStatus. State 0 initialises, states 1
 * and 3 add 8 per update until the counter passes SHOP_WINDOW_HEIGHT, state 2 is the open shop,
 * and state 4 closes it. renderShop draws the items as tappable buttons named "item" plus their
 * index, and updateShopMenu turns a tapped name back into an index to buy it, or closes the shop
 * on "exit". Buying moves the item from g.shopObjectList into the player's carried slot and takes
 * its price from the money.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using Snippets;

namespace TordeNo
{
    static class Shop
    {
        static int shopSubStatus = 0;

        static int startTimeInsideShop;

        /// <summary>
        /// Every item costs 3, whatever its type.
        /// </summary>
        static int getPriceItem(int objectType)
        {
            return 3;
        }

        public static void updateShopMenu(string option)
        {
            switch (option)
            {
                case "exit":
                    g.shopStatus = 0;
                    g.shopMode = false;
                    break;
            }

            if (option.StartsWith("item"))
            {
                // Strips the "item" prefix, so "item3" selects index 3 of the shop list.
                string numItemString = option.Substring(4);

                int numItem = cpp.atoi(numItemString);

                // If the player cannot afford the item, a quack plays and the shop stays open.
                if (getPriceItem((int)g.shopObjectList[numItem].objType) > g.money)
                {
                    Sound.playSfx(g.sfx.soundQuack, 1);
                    
                    return;
                }


                giveShopObjectToPlayer(numItem);


            }
        }

        static void giveShopObjectToPlayer(int item)
        {

            g.krusty.maleta = g.shopObjectList[item];
            // Removing the item shifts later items down one index, so the buttons renumber on the
            // next render.
            g.shopObjectList.Remove(g.krusty.maleta);


            // The price is read from the carried object's type after the object leaves the list.
            g.money -= getPriceItem((int)g.krusty.maleta.objType);

            Sound.playSfx(g.sfx.coin, 1);

            g.shopStatus = 0;
            g.shopMode = false;
        }

        public static void updateShop()
        {
            g.showMoneyTimeRemaining = 1;

            switch (g.shopStatus)
            {

                case 0: // Init
                    g.shopStatus = 1;
                    shopSubStatus = 0;
                    startTimeInsideShop = g.tordeNoTime.totalMilis;
                    break;
                case 1:
                case 3:

                    // Adds 8 per update and passes 100 on the 13th update (104), which moves to
                    // the next state.
                    shopSubStatus += 8;

                    if (shopSubStatus > SHOP_WINDOW_HEIGHT)
                    {
                        g.shopStatus++;
                    }
                    break;
                case 2: // Full shop
                    if (ReplayHelper.isReplayModeActive())
                    {
                        // During a replay, the recorded purchase is made automatically 2 seconds
                        // after entering the shop.
                        if (g.tordeNoTime.totalMilis - startTimeInsideShop > 2000)
                        {
                            int n = ReplayHelper.getShopPurchase();
                            giveShopObjectToPlayer(n);
                        }
                    }

                    break;
                case 4: // Punishment
                    g.shopStatus = 0;
                    g.shopMode = false;
                    break;
            }


        }

        const int SHOP_WINDOW_HEIGHT = 100;

        public static void renderShop()
        {

            // Rendering moves states 1 and 3 straight to 2, so the open shop is drawn on the first
            // render.
            if (g.shopStatus == 1 || g.shopStatus == 3)
            {
                g.shopStatus = 2;
            }


            if (g.shopStatus == 2)
            {
                
                

                RectangleDrawer.draw(g.guiSpriteBatch, new Rectangle(80, 90, g.guiWidth - 160, g.guiHeight - 180), new Color(0,0,0,200), -1);

                g.ingameFont.print(g.guiSpriteBatch, g.guiWidth / 2, 120, "TAP ITEM TO PURCHASE", PrintFlags.Centered);


                for (int i = 0; i < g.shopObjectList.Count(); i++)
                {
                    GameObject go = g.shopObjectList[i];

                    

                    int sprite = 0;

                    // A staticSprite of -1 means the object's current sprite is used.
                    if (go.staticSprite != -1)
                    {
                        sprite = go.staticSprite;
                    }
                    else
                    {
                        sprite = go.getSprite();
                    }

                    int dx;


                    int posY = 190;

                    // Items are laid out in two columns at x 180 and 480, with rows 80 apart
                    // starting at y 190. Item 3 lands at (480, 270).
                    if (i % 2 == 0)
                    {
                        dx = 180;
                        
                    }
                    else
                    {                        
                        dx = 480;
                        
                    }
                    posY += (i / 2)*80;

                    // The tap area starts 30 left of and above the sprite position and is 170 by
                    // 80.
                    TordeNo.Gui.InvisibleButton.place("item" + i.ToString(), g.guiSpriteBatch, dx - 30, posY - 30, 170, 80);

                    g.mspMan.render(g.guiSpriteBatch, gt.getObjectsMSP(), sprite, dx, posY, 0, false, 255, 3);

                    int precio = getPriceItem((int)go.objType);

                    GameClass.renderMonedaAmbPreu(dx + 60, posY, precio);

                }

                


                TordeNo.Gui.DefaultButton.drawButton("exit", "EXIT SHOP", g.guiSpriteBatch, 270, 335, null, Color.Yellow);



               
            }
        }

        public static int mainShopMode()
        {
          

            return 1;
        }
    }
}
