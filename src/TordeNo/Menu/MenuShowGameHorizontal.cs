/*
 * Shows a full-screen advert panel for another game, with buttons to try it, open a list of more
 * games, or dismiss it, or exit the app when shown as an exit advert. Update handles the back key
 * and the button actions that MenuGenerator reports, and Draw paints the panel, the advert image
 * and the buttons between a begin and end of the GUI sprite batch.
 */
using Android.Content;
using Android.OS;
using TordeNo.Gui;
using Microsoft.Xna.Framework;
using Snippets;
using System;

namespace TordeNo.Menu
{

    class MenuShowGameHorizontal : GenericMenu
    {
        AdElement ad;
        bool isExitAd;

        /// <summary>
        /// Counts how many of these menus have been created since start-up, and is sent with the
        /// try event so the tracking shows which showing led to a click.
        /// </summary>
        static int adShownCount = 0;

        public MenuShowGameHorizontal(AdElement ad,bool _isExitAd)
        {
            this.ad = ad;
            this.isExitAd = _isExitAd;
            adShownCount++;
        }

        public override void Initialize()
        {
        }
        public override void Update(TordeNoTime gameTime)
        {
            // Handled before the actions, so a "back" action below is acted on only at the next
            // Update.
            if (g.backPressed)
            {
                Sound.playSfx(Sound.back);
                g.backPressed = false;
                g.menuManager.back();
            }

            string action;
            if (MenuGenerator.RtUpdate(out action))
            {
                switch (action)
                {
                    case "back":
                        g.backPressed = true;
                        break;

                    case "exit":
                        g.mainFSM.Exit();
                        Sound.playSfx(Sound.back);
                        break;

                    // Exit adverts report "exitAd" instead of the showing count. The menu is
                    // popped before the store link opens.
                    case "try":
                        Sound.playSfx(Sound.back);
                        string idxShown = String.Format("{0}", adShownCount);
                        if (this.isExitAd == true)
                        {
                            idxShown = "exitAd";
                        }

                        g.googleTracker.trackEvent("fullAdvert", "game_"+ad.gameID, idxShown);
                        g.menuManager.back();
                        tryGame();
                        break;

                    case "moreGames":
                        Sound.playSfx(Sound.back);
                        g.googleTracker.trackEvent("fullAdvert", "moreGames", "");
                        Tools.openOurGames(8,g.cfg.onlineID);
                        g.menuManager.back();
                        break;
                }
            }
            base.Update(gameTime);
        }


        private void tryGame()
        {
            // The advert is recorded as clicked before the store is opened.
            g.ownAds.addToClickedList(ad);
            Tools.openMarketplace(ad.gameLink);
        }

        void renderOptions(TordeNoTime gameTime )
        {
            int x,spacing = 125,startY=80;

            Rectangle scaledRect = new Rectangle(0, 0, g.ui.mainMenuContainer.Width, g.ui.mainMenuContainer.Height);
            // Cuts the container image 32 pixels in from each edge for nine-slice drawing. The
            // panel is then drawn inset 16 pixels from every side of the GUI area.
            Rectangle[] cuttingPosition = NineWayButton.createRectanglesFromCuttingPositions(32, -32, 32, -32, scaledRect.Width, scaledRect.Height);
            NineWayButton nwB = new NineWayButton(g.ui.mainMenuContainer, scaledRect, cuttingPosition);
            nwB.draw(g.guiSpriteBatch, 16, 16, g.guiWidth - 32, g.guiHeight - 32, Color.White);

            if (ad.tex != null)
            {

                // The advert image is also a hidden "try" button. Both it and the button are
                // skipped while the texture is not loaded.
                Rectangle scaledL = new Rectangle(32 + 12, 32 + 12, 392, 392);
                g.guiSpriteBatch.Draw(ad.tex, scaledL, Color.White);
                InvisibleButton.place("try", g.guiSpriteBatch, scaledL);
            }


            // The buttons sit in a column at three-quarters of the GUI width plus 32, 125 pixels
            // apart from y 80.
            x = 3*g.guiWidth / 4 + 32;

            AdiButton1.drawButton("try", "TRY OUR FREE GAME", g.guiSpriteBatch, x, startY, null, minTilesX:320,textProp:0.48f);
            AdiButton1.drawButton("moreGames", "MORE GAMES", g.guiSpriteBatch, x, startY+spacing, normalColor:null, textProp:0.57f);
            // The third button dismisses a normal advert but exits the app for an exit advert.
            if (isExitAd == false)
            {
                AdiButton1.drawButton("back", "NO, THANKS", g.guiSpriteBatch, x, startY+spacing*2, new Color(232, 232, 232), 0, 0.57f, new Color(232, 232, 232));
            }
            else
            {
                AdiButton1.drawButton("exit", "EXIT", g.guiSpriteBatch, x, startY + spacing * 2, new Color(232, 232, 232), 0, 0.57f, new Color(232, 232, 232));
            }

        }

        public override void Draw(TordeNoTime gt)
        {
 
            GTools.beginGuiSpriteBatch();

            MenuMain.drawBackground();  

            MenuGenerator.RtDraw();

            renderOptions(gt);

            g.guiSpriteBatch.End();
        }

    }
}
