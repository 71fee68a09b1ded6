/*
 * Runs the hint store. It lists hint purchases and a free-hint Facebook option, then starts a
 * purchase or sets a Facebook flag when one is picked. `Update` handles button names from
 * `MenuGenerator.RtUpdate`, while `Draw` performs the deferred Facebook login and redraws the
 * options through `renderOptions` and `outputOption`.
 */
using Snippets;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using TordeNo.Gui;

namespace TordeNo.Menu {
    class MenuStore : GenericMenu {
        /// <summary>
        /// Set in `Update` and consumed once in `Draw`, which calls `g.facebook.authenticate()`
        /// there instead of in `Update`.
        /// </summary>
        private bool facebookCallAuthenticate = false;
        /// <summary>
        /// Once set by the like gift, it hides the hint count and every option for the rest of this
        /// menu's life; the back button is still drawn.
        /// </summary>
        private bool blockPrintRemainingHints = false;

		public override void Initialize () {
		}

        public override void Update(TordeNoTime gameTime) {
            if (g.backPressed) {
                g.backPressed = false;
                Sound.playSfx(Sound.back, 1);
                g.menuManager.back();
            }
			
            string ret;
            if (MenuGenerator.RtUpdate(out ret)) {
				switch (ret) {
					case "hint5":
						Sound.playSfx(Sound.accept,1);		
						// Gets a product id for the key; only when one exists is the purchase
						// started and the menu closed on the next update through `g.backPressed`.
						string id1 = TordeNo.g.inAppManager.getFirstAvailableOf("hint5");
						if (id1 != null) {
							g.inAppManager.purchaseProduct(id1);
							g.backPressed = true;
						}
						break;
					case "infinite":
						Sound.playSfx(Sound.accept,1);		
						// The `infinite` button maps to the `hintInf` product key.
						string id2 = TordeNo.g.inAppManager.getFirstAvailableOf("hintInf");
						if (id2 != null) {
							g.inAppManager.purchaseProduct(id2);
							g.backPressed = true;
						}
						break;
					case "loginFacebook":
						facebookCallAuthenticate = true;
						Sound.playSfx(Sound.accept,1);		
						break;
					case "facebookLike":
						Sound.playSfx(Sound.accept,1);		
						g.cfg.facebookLikeGift = true;
						blockPrintRemainingHints = true;
						break;
					case "back":
						g.backPressed = true;
						break;
				}
            }
            base.Update(gameTime);
        }


		void outputOption(string key, string text, int index) {
			int w = g.ui.creditsContainer.Width;
			int h = g.ui.creditsContainer.Height;
			// Rows are 65 pixels apart from 190, so index 2 is at 320. The hit rectangle is grown
			// by 2 pixels on each side.
			int y = 190+index*65;
            Rectangle rect = new Rectangle(g.guiWidth / 2 - w / 2,y,w,h);
			g.guiSpriteBatch.Draw(g.ui.creditsContainer,rect,Color.White);
			rect.Inflate(2,2);
            InvisibleButton.place(key, g.guiSpriteBatch, rect);
			
			g.menuFont.setScale(0.55f);

            g.menuFont.print(g.guiSpriteBatch,
                g.guiWidth / 2, 
				y + 18,
				text, PrintFlags.Centered | PrintFlags.ColorizeShadow);
		}

		void renderOptions(TordeNoTime gameTime) {
            MenuGenerator.RtDraw();

			if (!blockPrintRemainingHints) {
				g.menuFont.setScale (0.6f);
                g.menuFont.print(g.guiSpriteBatch,
                    g.guiWidth / 2,
                    110,
                    "All purchases remove adverts", PrintFlags.Centered | PrintFlags.ColorizeShadow);
                g.menuFont.print(g.guiSpriteBatch,
                    g.guiWidth / 2,
                    150,
                    "Available hints: " + GTools.getRemainingHints(), PrintFlags.Centered | PrintFlags.ColorizeShadow);

				// The five-hint option is drawn only when that product is available, while the
				// infinite option is always drawn.
				if (g.inAppManager.isInAppAvailable("hint5")) {
					outputOption ("hint5", "GET 5 HINTS:   0.99$", 0);
				}
				outputOption ("infinite", "GET INFINITE HINTS:   2.99$", 1);
				// Slot 2 offers the login gift first, then the like gift, and nothing once both
				// gifts are recorded in `g.cfg`.
				if (!g.cfg.facebookLoginGift) {
					outputOption ("loginFacebook", "1 FREE HINT:    LOG IN FACEBOOK", 2);
				} else if (!g.cfg.facebookLikeGift) {
					outputOption ("facebookLike", "1 FREE HINT:    FACEBOOK LIKE", 2);
				}
			}

            Texture2D tex = g.ui.backButton;
			Rectangle rect = new Rectangle(16, g.guiHeight - tex.Height - 8, tex.Width, tex.Height);
			g.guiSpriteBatch.Draw (tex, rect, Color.White);
			InvisibleButton.place ("back", g.guiSpriteBatch, rect);
		}

		public override void Draw(TordeNoTime gt) {

			if (facebookCallAuthenticate) {
				facebookCallAuthenticate = false;
				g.facebook.authenticate();
			}

			GTools.beginGuiSpriteBatch ();

			// titular
            Rectangle rect = new Rectangle(0, 0, g.guiWidth, g.guiHeight);
            g.guiSpriteBatch.Draw(g.img.backgroundMenuImage, rect, new Color(128,128,128));

            renderOptions(g.tordeNoTime);

            g.guiSpriteBatch.End();
		}
    } //class
} //namespace
