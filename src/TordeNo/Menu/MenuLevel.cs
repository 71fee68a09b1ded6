/*
 * Shows the level grid for the current world and starts a level when an unlocked button is tapped.
 * renderOptions lays out ten buttons in two columns. Each unlocked button gets a tap target named
 * "level" plus its zero-based index, and faces are drawn for Facebook friends whose score encodes
 * that world and level. Update parses the index back out of the tapped key.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Snippets.Facebook;
using TordeNo.Gui;
using Snippets;

namespace TordeNo.Menu
{
	class MenuLevel : GenericMenu
	{
        int faceSize = 44;
		public override void Initialize()
		{
		}

        public override void Update(Snippets.TordeNoTime gameTime)
        {
            if (g.backPressed)
            {
                g.backPressed = false;
                g.menuManager.back();
                Sound.playSfx(Sound.back);
            }



            string key;

            if (TordeNo.Gui.MenuGenerator.RtUpdate(out key))
            {
                if (key.StartsWith("level"))
                {
                    // Keys look like "level3". Substring(5) drops the prefix, so currentLevel
                    // becomes 3, which is the zero-based index the button was placed with; that
                    // button is labelled "4".
                    g.currentLevel = cpp.atoi(key.Substring(5));
                    Sound.playSfx(Sound.accept);
                    GTools.startLevelOrTipMenu();
                    // The stored tombstone, which MenuMain checks with isTombstoneAvailable, is
                    // erased after the level is started.
                    GameStorage.eraseTombstone();
                }
                else
                {
                    switch (key)
                    {
                        case "back": g.backPressed = true;
                            break;
                        default: break;
                    }
                }
            }
            base.Update(gameTime);
        }
        
		/// <summary>
		/// The last three decimal digits of a friend's score encode their position: the tens give
		/// the world and the units give the level. A score of 1023 gives state 23, which is world
		/// 2, level 3. Friends with a score of zero or less are skipped, and a null friend list
		/// gives an empty result.
		/// </summary>
		List<FacebookUserData> getUsersAtLevel(int nWorld, int nLevel)
		{
            int i;
            List<FacebookUserData> list = g.facebook.getFriendList();
            List<FacebookUserData> result = new List<FacebookUserData>();
			if(list!=null)
			{
                for (i = 0; i < Enumerable.Count(list); i++)
                {
                    int state = (int)(list[i].score % 1000);
                    if (state / 10 == nWorld && state % 10 == nLevel && list[i].score > 0)
                    {
                        result.Add(list[i]);
                    }
                }
            }
            return result;
        }
        
        void renderOptions(Snippets.TordeNoTime gameTime)
        {
			int yy = 94;
            Rectangle src = CyraTia.levelNormalBtn;
            GTools.drawMenuBase("SELECT LEVEL", 60);

			// Even indices go 90 pixels left of center and odd ones 90 pixels right. Each pair
			// shares a row, with rows 94 pixels apart starting at y 176, so index 3 sits on the
			// right at y 270.
			for(int i=0; i<10; i++)
			{
				int ex = g.guiWidth / 2 - 90 * ((i%2==0)?1:-1);

				int ey = 176 + yy * (i/2);
				Rectangle dst = new Rectangle( ex - src.Width/2, ey, src.Width, src.Height );

                // draw button
                if (g.progress.isLevelLocked(g.currentWorld, i))
                {
                    g.spriteBatch.Draw(CyraTia.tex, dst, CyraTia.levelLockedBtn, Color.White);

                    // draw padlock
                    Rectangle dsty = new Rectangle(ex - CyraTia.padlock.Width / 2, ey + 8, CyraTia.padlock.Width, CyraTia.padlock.Height);
                    g.spriteBatch.Draw(CyraTia.tex, dsty, CyraTia.padlock, Color.White);
                }
                else
                {
                    g.spriteBatch.Draw(CyraTia.tex, dst, CyraTia.levelNormalBtn, Color.White);

                    g.menuFont.setScale(1.0f);
                    g.menuFont.print(g.spriteBatch, ex-1, ey + 17, "" + (i + 1), PrintFlags.Scale | PrintFlags.Centered);
                    InvisibleButton.place("level" + i, dst, false);
                }
                
                List<FacebookUserData> list = getUsersAtLevel (g.currentWorld, i);
                int ucount = Enumerable.Count(list);
                // When more than four friends are at a level, only the first two faces are drawn.
                // With one to four friends, all of them are shown.
                if (ucount > 4)
                {
                    ucount = 2;
                }
                for (int uid = 0; uid < ucount; uid++)
                {
                    // Each face takes a 54-pixel slot (faceSize plus 10), and the group is
                    // centered on the button and shifted 6 pixels right. With two faces, eux is
                    // ex-48 and then ex+6.
                    int eux = ex - ucount*(faceSize+10)/2 + uid*(faceSize+10) + 6;
                    GTools.renderFacebookFace(eux, ey + 50, list[uid], faceSize);
                }
            }
            
            CyraTia.addBackButton("back", 110, 720);
        }
		
		public override void Draw(Snippets.TordeNoTime gt)
		{
			MenuMain.drawBackground();
            TordeNo.Gui.MenuGenerator.RtDraw();

            renderOptions(gt);
		}
        }
}
