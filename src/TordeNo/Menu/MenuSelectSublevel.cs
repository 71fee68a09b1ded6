/*
 * Shows the eight levels of `g.currentWorld` as thumbnail buttons. Locked levels are greyed and
 * carry a lock, and up to three friends' pictures appear on each level they have reached.
 * `Initialize` loads the thumbnails, reading `g.currentWorld`, which the world menu sets before
 * pushing this one. `Update` turns a picked unlocked level into `g.currentSubLevel` and starts the
 * game through `g.mainFSM.initGame`.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Snippets;
using Snippets.Facebook;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using TordeNo.Gui;

namespace TordeNo.Menu {
    class MenuSelectSublevel : GenericMenu {
        /// <summary>
        /// One thumbnail per level of the current world, indexed by level; `renderOptions` draws
        /// them, so `Initialize` must run first.
        /// </summary>
        Texture2D[] sublevelImages;

		public override void Initialize () {
            sublevelImages = new Texture2D[8];

            for (int i = 0; i < 8; i++) {
                // The thumbnail file is named by the level number returned for this world and
                // position, not by the position itself.
                int real = g.mainFSM.getRealLevel(g.currentWorld, i);

                var thumbFileName = string.Format("Content/thumbs/thumb{0}.jpg", real);
                sublevelImages[i] = Tools.safeLoadRawTexture2D(thumbFileName);
            }
		}

        public override void Update(TordeNoTime gameTime) {
            if (g.backPressed) {
                g.backPressed = false;
                Sound.playSfx(Sound.back, 1);
                g.menuManager.back();
            }

            string ret;
            if (MenuGenerator.RtUpdate(out ret)) {
				if (ret == "back")
					g.backPressed = true;

				if (ret.StartsWith("world")) {
					// Buttons here are named `world0` to `world7` as well; the digits after the
					// first five characters are the level within the world.
					g.currentSubLevel = cpp.atoi(ret.Substring(5));
					// Locked choices only play the back sound and leave the menu open.
					if (g.progress.isLevelLocked(g.currentWorld, g.currentSubLevel)) {
	                    Sound.playSfx(Sound.back, 1);
					} else {
						Sound.playSfx(Sound.accept,1);		
						g.mainFSM.initGame();
					}
                }
            }
            base.Update(gameTime);
        }

		Point getOptionPosition(int nOption) {
			Point pt;
			int w;
			int spacing;

			spacing = 180;
			w = g.ui.levelButton.Width + 3*spacing;

			// Four columns 180 apart and rows 140 apart starting at 175, so level 6 is in column 2
			// at y 315.
			pt.X = (g.guiWidth - w)/2 + (nOption%4)*spacing;
			pt.Y = 175 + (nOption/4)*140;

			return pt;
		}

		void renderFace(int x, int y, FacebookUserData friend) {
			var tex = g.facebook.getTexture(friend);
			if (tex == null) return;
			
			var rect = new Rectangle(x,y,44,44);
			g.guiSpriteBatch.Draw(tex,rect,Color.White);
			rect.X -= 2;
			rect.Width += 4;
			rect.Y -= 2;
			rect.Height += 4;
			g.guiSpriteBatch.Draw(g.ui.facebookHolder,rect,Color.White);
		}
		List<FacebookUserData> getFriendsAtLevel(int lev, int upTo) {
			var friendList = TordeNo.g.facebook.getFriendList();
			if (friendList == null) return null;
			var friendListAtLevel = new List<FacebookUserData> ();
			foreach (var friend in friendList) {
				if (friend.score == 0) continue;

				// Unlike the world menu, the score must equal the overall level exactly.
				if (friend.score != lev) continue;

				friendListAtLevel.Add (friend);
				if (upTo > 0 && friendListAtLevel.Count () >= upTo) {
					return friendListAtLevel;
				}
			}
			return friendListAtLevel;
		}
		void renderFacebookFaces(int x, int y, int sublevel) {
			int w = 52;

			// Converts to the overall level number: world 2, level 3 gives 19.
			int lev = sublevel + g.currentWorld*8;
			var friendList = getFriendsAtLevel (lev, 3);
			if (friendList == null) return;
			
			x += 4;
			x -= w*(friendList.Count())/2;

			int i, p = 0;
			for (i = 0; i < friendList.Count (); i++) {
				renderFace (x + p*w, y, friendList [i]);
				p++;
			}
		}

		void renderOptions(TordeNoTime gameTime) {
			Texture2D tex = g.ui.levelButton;
			Rectangle rect;
            MenuGenerator.RtDraw();

			for (int i = 0; i < 8; i++) {
				Color col = Color.White;
				bool locked = g.progress.isLevelLocked(g.currentWorld, i);
				if (locked) {
					// Only the thumbnail frame and image use the grey tint; the button itself
					// stays white.
					col = new Color (128, 128, 128);
				}

				Point pt = getOptionPosition (i);
				rect = new Rectangle (pt.X, pt.Y, tex.Width, tex.Height);
				g.guiSpriteBatch.Draw (tex, rect, Color.White);

				Rectangle rect2 = new Rectangle (pt.X + 22, pt.Y + 32, g.ui.thumbContainer.Width, g.ui.thumbContainer.Height);
				g.guiSpriteBatch.Draw (g.ui.thumbContainer, rect2, col);

				// The thumbnail is inset 3 pixels inside its container, which sits 22 right and 32
				// down from the button corner.
				Rectangle rect3 = new Rectangle (pt.X + 22 + 3, pt.Y + 32 + 3, g.ui.thumbContainer.Width-6, g.ui.thumbContainer.Height-6);
				g.guiSpriteBatch.Draw (sublevelImages[i], rect3, col);

                var name = string.Format("world{0}", i);
				string txt = string.Format("LEVEL {0}-{1}",g.currentWorld+1, i+1);

                InvisibleButton.place(name, g.guiSpriteBatch, rect);

                g.menuFont.setScale(0.4f, 0.4f);
                g.menuFont.print(g.guiSpriteBatch, pt.X + tex.Width / 2, pt.Y + 15, txt, PrintFlags.Centered | PrintFlags.ColorizeShadow);


				if (locked) {
					g.guiSpriteBatch.Draw(g.ui.levelLock,
						new Rectangle (
							pt.X + 54,
							pt.Y + 32,
							g.ui.levelLock.Width,
							g.ui.levelLock.Height),
							Color.White);
				}

				// Faces sit centred near the bottom of the thumbnail container.
				renderFacebookFaces (rect2.X + rect2.Width/2, rect2.Y + rect2.Height - 16, i);
			}

			tex = g.ui.backButton;
			rect = new Rectangle(g.guiWidth - tex.Width - 4, 8, tex.Width, tex.Height);
			g.guiSpriteBatch.Draw (tex, rect, Color.White);
			InvisibleButton.place ("back", g.guiSpriteBatch, rect);
		}

		public override void Draw(TordeNoTime gt) {
			GTools.beginGuiSpriteBatch ();

			// titular
            Rectangle rect = new Rectangle(0, 0, g.guiWidth, g.guiHeight);
            g.guiSpriteBatch.Draw(g.img.backgroundMenuImage, rect, Color.Gray);
            g.guiSpriteBatch.Draw(g.ui.header, new Rectangle(0, 104, g.guiWidth, g.ui.header.Height), Color.White);
            g.menuFont.setScale(0.7f, 0.7f);
            g.menuFont.print(g.guiSpriteBatch,
                g.guiWidth / 2, 117,
                string.Format("LEVEL {0}",g.currentWorld+1), PrintFlags.Centered | PrintFlags.ColorizeShadow);
			
			renderOptions(g.tordeNoTime);

            g.guiSpriteBatch.End();
		}

    } //class
} //namespace
