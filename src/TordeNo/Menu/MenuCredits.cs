/*
 * Shows the credits screen. Draw lists the credit entries as buttons, and Update reacts to a tap
 * by opening a web page, going back to the previous menu or running a debug action. A hidden
 * counter links the two methods. Tapping the UI credit entry nine times makes Draw replace the
 * credits with a debug panel showing the log, user and version data and purchase-maintenance
 * buttons, and Update already handles the keys of those buttons.
 */
using System;
using System.Linq;
using Snippets;

namespace TordeNo.Menu
{
    class MenuCredits : GenericMenu
    {
        public override void Initialize()
        {
        }
        /// <summary>
        /// Counts taps on the "uiArtist" entry. Draw keeps showing the credits while the count is
        /// below 9, so the ninth tap switches to the debug panel for as long as this menu instance
        /// lives.
        /// </summary>
        private int debugShowCount = 0;
        private void showDebug()
        {
            // Log lines are stacked 25 pixels apart starting at y 120, so entry 3 lands at y 195.
            for (int i = 0; i < Enumerable.Count(g.logText); i++)
            {
                g.defaultFont.print(g.spriteBatch, 40, 120 + i * 25, g.logText[i]);
            }
            g.defaultFont.print(g.spriteBatch, 0, 84, "ID: " + g.anonymousUserId+"  Cash "+InAppHelper.getRemainingCash());
            g.defaultFont.print(g.spriteBatch, 0, 104, "vr " + Tools.getGameVersionString(true) + " (online " + g.cfg.onlineID+")");
            TordeNo.Gui.OptionButton.drawButton("clearLog", "CLEAR LOG", 350, g.guiHeight - 344);
            TordeNo.Gui.OptionButton.drawButton("refreshPurchases", "REFRESH", 350, g.guiHeight - 244);
            // This button has an empty label. Its text is printed below as three centered lines at
            // x 360, starting 10 pixels below the button's position and spaced 26 pixels apart.
            TordeNo.Gui.OptionButton.drawButton("delPurchases", "", 350, g.guiHeight - 134);

            int cy = g.guiHeight - 124;
            g.defaultFont.print(g.guiSpriteBatch, 360, cy, "DEL ALL PURCHASES", PrintFlags.Centered);
            g.defaultFont.print(g.guiSpriteBatch, 360, cy+26, "DONT USE THIS", PrintFlags.Centered);
            g.defaultFont.print(g.guiSpriteBatch, 360, cy+52, "WILL LOSE ALL!", PrintFlags.Centered);
        }

        public override void Update(Snippets.TordeNoTime gameTime)
        {
            // This check runs before the button check, so a "back" tap further down only sets the
            // flag, and the menu goes back on the next Update.
            if (g.backPressed)
            {
                g.backPressed = false;
                g.menuManager.back();
            }

            string key;
            if (TordeNo.Gui.MenuGenerator.RtUpdate(out key))
            {
                switch (key)
				{
                    case "back":
                            Sound.playSfx(Sound.back);
                            g.backPressed = true;
                        break;
                        
                    case "music":
                        Tools.openBrowser("http://incompetech.com");
                        Sound.playSfx(Sound.accept);
						break;
                        
                    case "modeler":
                        Tools.openBrowser("http://modeler-portfolio.example");
                        Sound.playSfx(Sound.accept);
                        break;
                        
                    case "bitgem":
                        Tools.openBrowser("http://bitgem3d.com/");
                        Sound.playSfx(Sound.accept);
                        break;
                        
                    case "uiArtist":
                        // This entry opens no link. Each tap advances the hidden debug counter.
                        debugShowCount++;
                        break;
                        
                    case "delPurchases":
                        g.inAppManager.__DEBUG__consumeAllPurchases();
                        break;
                        
                    case "refreshPurchases":
                        g.inAppManager.refreshPurchasedItems();
                        break;
                        
                    case "clearLog":
                        g.logText.Clear();
                        // The message is logged after the clear, so the emptied log starts with
                        // this line.
                        g.log("Log cleared");
                        break;
                   	              
                }
                
            }
            base.Update(gameTime);
        }
        
        void renderOptions(Snippets.TordeNoTime gameTime)
        {
            int cx = g.guiWidth / 2;
            g.menuFont.setScale(0.7f);
            g.menuFont.print(g.guiSpriteBatch, cx, 130, "UI & BG", PrintFlags.Scale | PrintFlags.Centered);
            TordeNo.Gui.OptionButton.drawExpandedButton("uiArtist", "Lena Marwick", cx, 160, 370);
            
            g.menuFont.setScale(0.7f);
            g.menuFont.print(g.guiSpriteBatch, cx, 275, "3D Art", PrintFlags.Scale | PrintFlags.Centered);

            TordeNo.Gui.OptionButton.drawExpandedButton("modeler", "Tomas Brandl", cx, 305, 370);
            TordeNo.Gui.OptionButton.drawExpandedButton("bitgem", "BitGem3D", cx, 405, 370);
            
            
            g.menuFont.setScale(0.7f);
            g.menuFont.print(g.guiSpriteBatch, cx, 520, "Music", PrintFlags.Scale | PrintFlags.Centered);
            TordeNo.Gui.OptionButton.drawExpandedButton("music", "Incompetech", cx, 550, 370);
            
        }
        public override void Draw(Snippets.TordeNoTime gt)
        {
            MenuMain.drawBackground();
            TordeNo.Gui.MenuGenerator.RtDraw();

            // Nine or more taps on the UI credit replace the credits with the debug panel. The
            // back button is drawn in both cases.
            if (debugShowCount < 9)
            {
                renderOptions(gt);
            }
            else
            {
                showDebug();
            }

            
            CyraTia.addBackButton("back", 110, 720);
        }
    }
}
