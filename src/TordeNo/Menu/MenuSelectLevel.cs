/*
 * Shows the world selection screen. It draws seven world buttons in a four-column grid, locks
 * those past the player's progress, and shows up to two friends' pictures under each slot.
 * `renderOptions` places invisible buttons named `world0` to `world6` and `back`, and `Update`
 * acts on those names as reported by `MenuGenerator.RtUpdate`. Picking an unlocked world stores it
 * in `g.currentWorld` and pushes `MenuSelectSublevel`.
 */
using System.Collections.Generic;
using System.Linq;

using Snippets;
using Snippets.Facebook;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using TordeNo.Gui;

namespace TordeNo.Menu {
    class MenuSelectLevel : GenericMenu {
		public override void Initialize () {
		}

        public override void Update(TordeNoTime gameTime) {
            // The `back` button only sets `g.backPressed`, so every return goes through this
            // branch on the following update.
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
					// For example, `world3` gives currentWorld 3. It is stored even if the world
					// turns out to be locked.
					g.currentWorld = cpp.atoi(ret.Substring(5));
					// A world opens once its first level index is reached: with beatenLevels 16,
					// world 2 (16) opens and world 3 (24) is refused with the back sound.
					if (g.currentWorld * 8 > g.progress.beatenLevels) {
	                    Sound.playSfx(Sound.back, 1);
                    } else {
						Sound.playSfx(Sound.accept,1);				
						g.menuManager.addMenu(new MenuSelectSublevel());
                    }
                }
            }
            base.Update(gameTime);
        }

		Point getOptionPosition(int nOption) {
			Point pt;
			int w;
			int spacing;

			spacing = 120;
			w = g.ui.worldButton.Width + 3*spacing;

			// Four columns 120 apart, centred as a whole and shifted 32 right. Option 5 lands in
			// column 1 of row 1, at y 320.
			pt.X = (g.guiWidth - w)/2 + (nOption%4)*spacing + 32;
			pt.Y = 200 + (nOption/4)*120;

			return pt;
		}

		void renderFace(int x, int y, FacebookUserData friend) {
			var tex = g.facebook.getTexture(friend);
			if (tex == null) return;

			// The picture is 44x44; the holder frame is drawn over it 2 pixels larger on each
			// side. Nothing is drawn until the friend's texture exists.
			var rect = new Rectangle(x,y,44,44);
			g.guiSpriteBatch.Draw(tex,rect,Color.White);
			rect.X -= 2;
			rect.Width += 4;
			rect.Y -= 2;
			rect.Height += 4;
			g.guiSpriteBatch.Draw(g.ui.facebookHolder,rect,Color.White);
		}

		/// <summary>
		/// Keeps friends with a nonzero score whose score divided by 8 equals `lev`, so score 19
		/// counts for world 2. It stops once `upTo` entries are found when `upTo` is positive, and
		/// returns null if there is no friend list.
		/// </summary>
		List<FacebookUserData> getFriendsAtLevel(int lev, int upTo) {
			var friendList = TordeNo.g.facebook.getFriendList();
			if (friendList == null) return null;
			var friendListAtLevel = new List<FacebookUserData> ();
			foreach (var friend in friendList) {
				if (friend.score == 0) continue;

				if (friend.score/8 != lev) continue;

				friendListAtLevel.Add (friend);
				if (upTo > 0 && friendListAtLevel.Count () >= upTo) {
					return friendListAtLevel;
				}
			}
			return friendListAtLevel;
		}
		void renderFacebookFaces(int x, int y, int level) {
			int w = 52;

			var friendList = getFriendsAtLevel (level, 2);
			if (friendList == null) return;

			x += 4;
			// Centres the row of 52-pixel slots on x: two faces move the start 52 left, after a
			// 4-pixel nudge right.
			x -= w*(friendList.Count())/2;

			int i, p = 0;
			for (i = 0; i < friendList.Count (); i++) {
				renderFace (x + p*w, y, friendList [i]);
				p++;
			}
		}

		void renderOptions(TordeNoTime gameTime) {
			Texture2D tex = g.ui.worldButton;
			Rectangle rect;
            MenuGenerator.RtDraw();

			for (int i = 0; i < 7; i++) {
				Point pt = getOptionPosition (i);
				rect = new Rectangle (pt.X, pt.Y, tex.Width, tex.Height);
                g.guiSpriteBatch.Draw(tex, rect, Color.White);
                var name = string.Format("world{0}", i);
				string txt = string.Format("{0}",i+1);

				bool locked = false;
				// Uses the same lock rule as `Update`, so a drawn lock matches a refused
				// selection.
				if (i*8 > g.progress.beatenLevels) {
					locked = true;
				}

                InvisibleButton.place(name, g.guiSpriteBatch, rect);
                g.menuFont.print(g.guiSpriteBatch, rect.X + rect.Width/2, rect.Y + 26, txt, PrintFlags.Centered);

				if (locked) {
					g.guiSpriteBatch.Draw(g.ui.levelLock,
						new Rectangle (
							pt.X + 24,
							pt.Y + 8,
							g.ui.levelLock.Width,
							g.ui.levelLock.Height),
							Color.White);
				}

				renderFacebookFaces (rect.X + rect.Width/2, rect.Y + rect.Height - 34, i);
			}

			// Slot 7 has no button; only friends whose score divided by 8 is 7 are shown there.
			Point pt2 = getOptionPosition (7);
			Rectangle rect2 = new Rectangle (pt2.X, pt2.Y, tex.Width, tex.Height);
			renderFacebookFaces (rect2.X + 2, rect2.Y + rect2.Height - 24, 7);
			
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
                "SELECT LEVEL", PrintFlags.Centered | PrintFlags.ColorizeShadow);

			// Drawn after the tinted background and header so the buttons appear on top.
			renderOptions(g.tordeNoTime);

            g.guiSpriteBatch.End();
		}

    } //class
} //namespace
