/*
 * Runs the main menu. Draw paints the background, the mode buttons, an optional remove-ads button,
 * the selected animal as an animated 3D model and an external gift button, and places a tap target
 * for each of them. Update maps the tapped key to a sound, a setting or a pushed submenu. Pressing
 * back here shows an interstitial ad first if one is ready, and otherwise exits the main state
 * machine. The animation player is built lazily from the configured animal and is dropped when
 * character selection opens, so a later Draw rebuilds it; drawBackground and
 * drawTransparentContainer are static and are used by the other menus.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using Snippets;
using TordeNo.Gui;

namespace TordeNo.Menu
{
    class MenuMain : GenericMenu
    {
        bool exitAllowed = true;
        /// <summary>
        /// Decided once in Initialize and read by renderOptions on every frame.
        /// </summary>
        bool showRemoveAds;
        /// <summary>
        /// Null until the first renderAnimal call, and set back to null when character selection
        /// opens.
        /// </summary>
        DorrarenAnimationPlayer anim;
        
        public override void Initialize()
        {
            // The remove-ads offer is shown only when in-app purchasing is available and
            // no-adverts has not already been bought.
            showRemoveAds = true;
            if (!g.inAppManager.isAvailable)
            {
                showRemoveAds = false;
            }
            if (g.cfg.noAdvertsPurchased)
            {
                showRemoveAds = false;
            }
        }

       /// <summary>
       /// Back on the main menu shows an interstitial ad if one is ready and returns without
       /// exiting. Exit is called on the main state machine only when no ad is available.
       /// </summary>
       void handleEndOfGame()
       {
            if(g.intAdManager.isAdAvailable())
            {
                g.intAdManager.displayAd(true);
                return;
            }
                
           g.mainFSM.Exit();

        }
        
        public override void Update(Snippets.TordeNoTime gameTime)
        {
            if (g.backPressed)
            {
                g.backPressed = false;
                handleEndOfGame();
            }

          
            string key;
            
            if (TordeNo.Gui.MenuGenerator.RtUpdate(out key))
            {
                switch (key)
                {
                    case "play":
                        Sound.playSfx(Sound.accept);
                        // The mode is recorded before the branch, so it is set whichever menu
                        // opens next, the continue popup or the world menu.
                        g.interPartida.type = PartidaType.Normal;
                        // When a saved tombstone exists, the continue popup is pushed in place of
                        // the world menu, and break skips the normal path.
                        if (GameStorage.isTombstoneAvailable())
                        {
                            g.menuManager.addMenu(new MenuPopups( MenuPopupType.ContinueTombstone));
                            break;
                        }
                        g.menuManager.addMenu(new MenuWorld());
                        break;
                    case "arcade":
                        Sound.playSfx(Sound.accept);
                        g.interPartida.type = PartidaType.Arcade;
                        if (GameStorage.isTombstoneAvailable())
                        {
                            g.menuManager.addMenu(new MenuPopups( MenuPopupType.ContinueTombstone));
                            break;
                        }
                        g.menuManager.addMenu(new MenuArcade());
                        break;
                    case "trophies":
                        Sound.playSfx(Sound.accept);
                        g.menuManager.addMenu(new MenuTrophies());
                        break;

                    case "options":
                        Sound.playSfx(Sound.accept);
                        g.menuManager.addMenu(new MenuOptions());
                        break;
                        
                    case "changeAnimal":
                        Sound.playSfx(Sound.accept);
                        g.menuManager.addMenu(new MenuSelectCharacter());
                        // Dropping the player makes renderAnimal rebuild it from
                        // g.cfg.selectedAnimal, so a newly chosen animal appears after returning.
                        anim = null;
                        break;
                        

                    case "back":
                        Sound.playSfx(Sound.back);
                        // The flag is read at the top of the next Update, where it triggers
                        // handleEndOfGame.
                        g.backPressed = true;
                        break;

                    case "postScoreTest":
						Sound.playSfx(Sound.back);
                        GTools.postAnimalBestScore();
                        break;
                        
                    case "freeGames":
						Sound.playSfx(Sound.back);
                        g.googleTracker.trackEvent("mainMenu", "moreGames", "");
                        Tools.openOurGames(g.gameID, g.cfg.onlineID);
                        break;
                        
                    case "noAds":
                        Sound.playSfx(Sound.accept);
                        g.menuManager.addMenu(new MenuPurchase());
                        break;

                    case "giftizClick":
                        Com.Purplebrain.Giftiz.Sdk.GiftizSDK.Inner.ButtonClicked(g.activity);
                        break;
                }
            }
            base.Update(gameTime);
        }



        /// <summary>
        /// Draws the sprite region centered on (x, y) and places a smaller tap target, 16 pixels in
        /// from each side horizontally and 12 vertically. For example, a 100 by 80 region gets a 68
        /// by 56 target.
        /// </summary>
        private static void drawBtn(string key, Rectangle src, int x, int y)
        {
            
            
            
            Rectangle drc = new Rectangle( x - src.Width/2, y - src.Height/2, src.Width, src.Height );
            g.guiSpriteBatch.Draw(CyraTia.tex, drc, src, Color.White);
            
            drc.Inflate(-16, -12) ;
            TordeNo.Gui.InvisibleButton.place(key, drc, false);
        }
        
        void renderOptions(Snippets.TordeNoTime gameTime)
        {
            const int bd = 125;
            const int sy = 150;
            int sd = 0;
            
            int cx = TordeNo.g.guiWidth / 2;

            if (showRemoveAds)
            {
                // A 100 by 100 box placed 5 pixels in from the right edge at y 85.
                Rectangle noAdsDst = new Rectangle(TordeNo.g.guiWidth-100-5, 85, 100, 100);
                TordeNo.g.guiSpriteBatch.Draw(MenuGfx.tex, noAdsDst, MenuGfx.noAds, Color.White);
                TordeNo.Gui.InvisibleButton.place("noAds", noAdsDst, false);
                
            }
            

            // sd is post-incremented, so the four buttons sit at y 150, 275, 400 and 525.
            TordeNo.Gui.OptionButton.drawButton("play", "PLAY", cx, sy + bd * sd++);
            TordeNo.Gui.OptionButton.drawButton("arcade", "ARCADE", cx, sy + bd * sd++);
            TordeNo.Gui.OptionButton.drawExpandedButton("trophies", "TROPHIES", cx, sy + bd * sd++, 300);
            TordeNo.Gui.OptionButton.drawExpandedButton("freeGames", "OUR FREE GAMES", cx, sy + bd * sd++, 410);
            
            
            drawBtn("options", CyraTia.optionBtn, TordeNo.g.guiWidth - 105, TordeNo.g.guiHeight - 80);
        }
        
        /// <summary>
        /// Draws the menu background stretched over the whole GUI area and tinted to 96/255
        /// brightness. By default the translucent container is then drawn on top.
        /// </summary>
        public static void drawBackground(bool _drawTransparentContainer=true)
        {
            Color c = new Color(96, 96, 96);
            Rectangle dst = new Rectangle(0, 0, g.guiWidth, g.guiHeight);
            g.spriteBatch.Draw(MenuGfx.tex, dst, MenuGfx.bg1, c);

            if (_drawTransparentContainer)
            {
                drawTransparentContainer();
            }
        }
        
        public static void drawTransparentContainer(int yOffset = 0)
        {
            Rectangle src = CyraTia.container;
            // The container is drawn at (24, 91) at its source size, made yOffset pixels shorter,
            // with alpha 224 of 255.
            Rectangle dst = new Rectangle(24, 91, src.Width, src.Height);
            dst.Height -= yOffset;
            g.spriteBatch.Draw(CyraTia.tex, dst, CyraTia.container, new Color(255, 255, 255, 224));
        }

        /// <summary>
        /// Holds the last polled status between polls. It keeps the enum's default value until the
        /// first poll.
        /// </summary>
        Com.Purplebrain.Giftiz.Sdk.GiftizSDK.Inner.GiftizButtonStatus giftizButtonStatus;
        
        void renderGiftizButton()
        {
            // The SDK is polled only on frames where everyNthMili reports the 5000 ms tick. Every
            // other frame reuses the cached status.
            if (g.tordeNoTime.everyNthMili(5000))
            {
                giftizButtonStatus = Com.Purplebrain.Giftiz.Sdk.GiftizSDK.Inner.GetButtonStatus(g.activity);
            }

            
            Texture2D tex = null;
            if (giftizButtonStatus == Com.Purplebrain.Giftiz.Sdk.GiftizSDK.Inner.GiftizButtonStatus.ButtonNaked)
            {
                tex = g.ui.gifTizLogo;
            }
            
            if (giftizButtonStatus == Com.Purplebrain.Giftiz.Sdk.GiftizSDK.Inner.GiftizButtonStatus.ButtonWarning)
            {
                tex = g.ui.gifTizLogoWarning;
            }
            
            if (giftizButtonStatus == Com.Purplebrain.Giftiz.Sdk.GiftizSDK.Inner.GiftizButtonStatus.ButtonBadge)
            {
                tex = g.ui.gifTizLogoBadge;
            }

            // A status other than the three checked above leaves tex null, so neither the logo nor
            // its tap target appears.
            if (tex != null)
            {
                Rectangle dst = new Rectangle(g.guiWidth / 4 - 70, g.guiHeight - 80 - 58, 100, 100);
                g.guiSpriteBatch.Draw(tex, dst, Color.White);
                TordeNo.Gui.InvisibleButton.place("giftizClick", dst, false);
            }


        }


        void renderAnimal()
        {
            // Picks the model for the configured animal. Any type not listed falls back to the
            // cow, and the player starts on the wait animation.
            if (anim == null)
            {
                switch (g.cfg.selectedAnimal)
                {
                    case PlayerType.Pig: anim = new DorrarenAnimationPlayer(g.model.pig); break;
                    case PlayerType.Rooster: anim = new DorrarenAnimationPlayer(g.model.rooster); break;
                    case PlayerType.Cat: anim = new DorrarenAnimationPlayer(g.model.cat); break;
                    default:
                        anim = new DorrarenAnimationPlayer(g.model.cow); break;
                }
                anim.setAnimation(Anim.Wait);
            }
            
            g.GraphicsDevice.Clear(Color.Black);
            // Ending the GUI batch submits the sprites queued so far. The restarted batch collects
            // the text and tap targets placed after the 3D render.
            g.guiSpriteBatch.End();
            
            GTools.beginGuiSpriteBatch();
            
            
            
            MenuPopups.setupPerspective3D();
            
            float t = g.tordeNoTime.totalMilis / 1000f;
            t = 0;
            // Places the model 4.3 units down and 3 units along negative Z.
            Matrix worldR = Matrix.CreateRotationY(t) * Matrix.CreateTranslation(0f, -4.3f, -3.0f);
            

            anim.update(g.tordeNoTime.secondsThisFrame);
            anim.render(g.GraphicsDevice, g.cameraProjectionMatrix, g.cameraViewMatrix, worldR,null);
            
            // The scale pulses between 0.5 and 0.7, with a period of about 628 ms (2π × 100).
            g.menuFont.setScale(0.6f+(float)Math.Sin(g.tordeNoTime.totalMilis/100f)*0.1f);
            g.menuFont.print(g.guiSpriteBatch, g.guiWidth/2, 755, "TAP TO", PrintFlags.Scale | PrintFlags.Centered);
            g.menuFont.print(g.guiSpriteBatch, g.guiWidth/2, 775, "CHANGE", PrintFlags.Scale | PrintFlags.Centered);
            // The tap target is 130 by 120, centered horizontally and covering y 660 to 780, which
            // spans the model area and the prompt text.
            TordeNo.Gui.InvisibleButton.place("changeAnimal", g.guiWidth/2-65, 660, 130, 120, false);

            renderGiftizButton();
            
        }
        
        public override void Draw(Snippets.TordeNoTime gt)
        {
            // Later calls paint over earlier ones: background first, then the buttons, then the 3D
            // animal and the gift button.
            drawBackground();
            TordeNo.Gui.MenuGenerator.RtDraw();

            renderOptions(gt);
            MenuPurchase.drawFreeCredits(60, 90);

            renderAnimal();
            

        }
    }
}
