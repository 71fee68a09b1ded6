/*
 * Runs the arcade-mode menu screen. Update handles the back action, vertical drag scrolling and
 * the menu buttons, and it only raises a flag for Facebook login, which Draw acts on during the
 * next draw. Draw paints the background and menu, then the options: best score, start and back
 * buttons, and either a login prompt or a scissor-clipped, scrollable list of friends who have
 * scores. yOffset is changed by drags in Update and clamped while drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Snippets;
using TordeNo.Gui;
using Snippets.Facebook;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace TordeNo.Menu
{
	class MenuArcade : GenericMenu
	{
		/// <summary>
		/// Set in Update by the login button and consumed in Draw, which calls authenticate once
		/// and then clears it.
		/// </summary>
		private bool facebookCallAuthenticate;

		/// <summary>
		/// Accumulated vertical drag in GUI pixels. renderOptions clamps it to the range [-maxY,
		/// 0].
		/// </summary>
		private float yOffset;

		public override void Initialize()
		{
			yOffset = 0;
		}

		public override void Update(TordeNoTime gameTime)
		{
			// The "back" button only sets g.backPressed, so its navigation happens here on the
			// following Update.
			if (g.backPressed)
			{
				Sound.playSfx(Sound.back);
				g.backPressed = false;
				g.menuManager.back();
			}
			//check facebook status
			if (g.facebook.isAuthenticated())
			{
                // Set on every Update while the user is logged in.
                g.cfg.facebookLoginGift = true;
			}

			foreach (GestureSample gs in Snippets.GestureManager.gestureList)
			{
				if (gs.GestureType == GestureType.FreeDrag)
				{
					yOffset += gs.Delta.Y;
				}
			}

			string tag;
			if (MenuGenerator.RtUpdate(out tag))
			{
				switch (tag)
				{
					// The arcade game is set up, a level is chosen and loaded, and only then is
					// play started.
					case "start":
						g.game.initializeArcadeGame();
						g.game.chooseNewLevel();
						g.game.loadLevel();
						g.mainFSM.initPlay();
						break;
					case "loginFacebook":
						Sound.playSfx(Sound.accept);
						facebookCallAuthenticate = true;
						break;
					case "back":
						g.backPressed = true;
						break;
				}
			}

			base.Update(gameTime);
		}

		/// <summary>
		/// Centers each line horizontally, placing line i at y + i * dy, and sets scale 1 first.
		/// </summary>
		private void printMultilineText(KFont2 font, int y, int dy, string str)
		{
			font.setScale(1);
			string[] texts = str.Split('\n');
			for (int i = 0; i < texts.Length; i++)
			{
				font.print(g.guiSpriteBatch, g.guiWidth / 2, y + i * dy, texts[i], PrintFlags.Center | PrintFlags.Scale);
			}
		}

		private void renderRequireFacebookAuthentication()
		{
			KFont2 font = g.menuFont;
			int posX = g.guiWidth / 2;
			int posY = 300;

			font.setScale(1.45f);
			
			printMultilineText(font, 240, 46, "GET FRIENDS\nFROM\nFACEBOOK\nAND GET\n5⌂");

			int size = 94;
			Rectangle tmpRect = new Rectangle(posX - size / 2, posY + 190, size, size);
			
			g.guiSpriteBatch.Draw(MenuGfx.tex, tmpRect, MenuGfx.facebook, Color.White);
			// The invisible button covers the same rectangle as the Facebook icon, so tapping the
			// icon triggers "loginFacebook".
			InvisibleButton.place("loginFacebook", tmpRect, false);
		}

		private void renderLoadingFriends()
		{
			printMultilineText(g.menuFont, 240, 46, "LOADING\nFRIENDS");
		}

		private void renderNoFriendsPlaying()
		{
			KFont2 font = g.menuFont;
			font.setScale(1.45f);
			string str = "NO FRIENDS\nPLAYING YET!\n\n";
			// The extra hint appears only when the best arcade score is still 0.
			if (g.progress.bestArcadeScore == 0)
			{
				str += "PLAY A GAME\nAND POST YOUR\nSCORE TO GET\nFRIENDS IN!";
			}
			printMultilineText(font, 240, 46, str);
		}

		/// <summary>
		/// Row i is placed at 185 + i * dy + yOffset, and rows above -dy + 120 are skipped. With dy
		/// 80 and yOffset -160, row 0 lands at 25 and is skipped, while row 1 lands at 105 and is
		/// drawn. Rows below the area are left to the scissor rectangle. The current user's row is
		/// tinted red.
		/// </summary>
		private void renderFriendList(List<FacebookUserData> friendList, int dy)
		{
			int visibleObjectsCounter = 0;

			int startY = 185;
			int realY;

			int itemWidth = 400;

			int _yOffset = (int)yOffset;
			int centerPosX = g.guiWidth / 2;

			int lineH = 60;
			int sz = 63;

			for (int i = 0; i < friendList.Count(); i++)
			{
				realY = startY + i * dy + _yOffset;
				if (realY < -dy + 120) //outside of render area
					continue;

				visibleObjectsCounter++;

				int x = centerPosX - itemWidth / 2;
				Rectangle destRect = new Rectangle(x, realY, itemWidth, lineH + 32);
				Color col = Color.Cyan;
				if (friendList[i].id == g.facebook.getCurrentUser().id)
				{
					col = Color.Red;
				}
				g.guiSpriteBatch.Draw(CyraTia.tex, destRect, CyraTia.longBtn, col);
				Texture2D td = g.facebook.getTexture(friendList[i]);
				if (td != null)
				{
					// The avatar sits at the right of the row, and its frame is drawn 2 pixels
					// larger on every side.
					destRect = new Rectangle(x + itemWidth - sz - 21, realY + 9, sz, sz);
					g.guiSpriteBatch.Draw(td, destRect, Color.White);

					destRect.X -= 2;
					destRect.Width += 4;
					destRect.Y -= 2;
					destRect.Height += 4;
					g.guiSpriteBatch.Draw(MenuGfx.tex, destRect, MenuGfx.facebookHolder, Color.White);
				}
				g.menuFont.setScale(0.7f);
				// Scores are shown divided by 1000, matching how renderOptions derives the best
				// score.
				g.menuFont.print(g.guiSpriteBatch, x + 24, realY + 40, string.Format("{0} points", friendList[i].score / 1000), PrintFlags.Scale);

				printName(x + 24, realY + 20 - 6, friendList[i].name);
			}
		}

		/// <summary>
		/// Keeps only characters from space to code 127, so control characters and all non-ASCII
		/// letters are removed.
		/// </summary>
		private string removeNonAsciiChars(string name)
		{
			char[] chars = name.ToCharArray();
			string result = "";
			for (int i = 0; i < chars.Length; i++)
			{
				if (chars[i] >= ' ' && chars[i] <= 127)
				{
					result += chars[i];
				}
			}
			return result;
		}

		/// <summary>
		/// Names wider than 320 are cut one character at a time until they measure under 320 at
		/// scale 1.
		/// </summary>
		private void printName(int x, int y, string name)
		{
			name = removeNonAsciiChars(name);
			int maximumNameWidth = 320;

			int nameWidth = g.ingameFont.getTextWidth(name, PrintFlags.Scale);

			if (nameWidth > maximumNameWidth)
			{
				g.ingameFont.setScale(1);

				while (true)
				{
					nameWidth = g.ingameFont.getTextWidth(name, PrintFlags.Scale);
					if (nameWidth < maximumNameWidth)
					{
						break;
					}
					name = name.Substring(0, name.Length - 1);
				}
			}
			g.ingameFont.print(g.guiSpriteBatch, x, y, name, PrintFlags.Scale);
		}
		
		/// <summary>
		/// Keeps only entries with a positive score, in their original order.
		/// </summary>
		private List<FacebookUserData> filterPlayingList(List<FacebookUserData> list)
		{
			List<FacebookUserData> ret = new List<FacebookUserData>();
			for (int i = 0; i < list.Count(); i++)
			{
				if (list[i].score > 0)
				{
					ret.Add(list[i]);
				}
			}
			return ret;
		}

		/// <summary>
		/// The friend list is drawn in a separate sprite batch with scissor testing enabled,
		/// because the scissor rectangle only takes effect through the rasterizer state passed when
		/// a batch begins. The clip runs from GUI y 180 to guiHeight - 150, converted to screen
		/// coordinates.
		/// </summary>
		private void renderOptions(TordeNoTime gameTime)
		{
			int dh = 80;

			int posX = g.guiWidth / 2;
			if (g.facebook.getCurrentUser() != null)
			{
				// Overwrites the stored best score with the Facebook score divided by 1000
				// whenever a user is logged in.
				g.progress.bestArcadeScore = (int)(g.facebook.getCurrentUser().score / 1000);
			}
			g.menuFont.setScale(0.7f);
			g.menuFont.print(g.guiSpriteBatch, posX, 140, string.Format("YOUR BEST SCORE: {0}", g.progress.bestArcadeScore), PrintFlags.Center | PrintFlags.Scale);
			OptionButton.drawButton("start", "START", posX + 60, g.guiHeight - 140);

			CyraTia.addBackButton("back", 110, 720);

			if (g.facebook.requiresAuthentication())
			{
				renderRequireFacebookAuthentication();
			}
			else
			{
                		g.guiSpriteBatch.End();
				Vector2 p1 = GTools.guiToScreen(new Vector2(0, 180));
				Vector2 p2 = GTools.guiToScreen(new Vector2(0, g.guiHeight - 150));
				g.GraphicsDevice.ScissorRectangle = new Rectangle(0, (int)p1.Y, g.screenWidth, (int)(p2.Y - p1.Y));
				RasterizerState rs = new RasterizerState();
				rs.ScissorTestEnable = true;
				rs.CullMode = CullMode.None;
				GTools.beginGuiSpriteBatch(SpriteSortMode.Deferred, null, null, null, rs);

				int totalPlaying = 0;
				List<FacebookUserData> friendList = g.facebook.getFriendList();

				if (friendList != null)
				{
					friendList = filterPlayingList(friendList);
					totalPlaying = friendList.Count();

					// The scroll limit is the list height minus the clip height: 10 friends at 80
					// pixels give 800, and a 400-pixel clip gives maxY 400. A short list makes
					// maxY negative, and the two clamps then pin yOffset to 0.
					int maxY = friendList.Count() * dh;
					maxY -= g.GraphicsDevice.ScissorRectangle.Height + 0;
					//limit positions
					if (yOffset < -maxY)
						yOffset = -maxY;

					if (yOffset > 0)
						yOffset = 0;


					g.cfg.friendsWithScores = totalPlaying;

					if (friendList == null)
					{
						//render loading friends
						renderLoadingFriends();
					}
					else if (totalPlaying <= 1)
					{
						//render no friends playing
						renderNoFriendsPlaying();
					}
					else
					{
						renderFriendList(friendList, dh);
					}
				}
				else
					renderLoadingFriends();
				// The clipped batch is closed and its rasterizer state disposed, then a normal
				// batch is reopened for the rest of the menu drawing.
				g.guiSpriteBatch.End();
				rs.Dispose();
				GTools.beginGuiSpriteBatch(SpriteSortMode.Deferred, null, null, null, null);
			}
		}

		public override void Draw(TordeNoTime gt)
		{
			// Authentication is started here, from the draw pass, once per button press.
			if (facebookCallAuthenticate)
			{
				facebookCallAuthenticate = false;
				g.facebook.authenticate();
			}			
			//draw menu
			MenuMain.drawBackground(true);

			MenuGenerator.RtDraw();

			renderOptions(gt);
		}
	}
}
