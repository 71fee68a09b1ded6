/*
 * Draws the world selection screen: one thumbnail per unlocked-or-locked world in two columns,
 * each with a tap button keyed "world" plus its number. Under each world, up to three friends'
 * faces are shown, chosen from their score. Update turns a "worldN" tap into a world index and
 * opens the level menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Snippets;
using Snippets.Facebook;
using TordeNo;
using TordeNo.Gui;
using TordeNo.Menu;
using AdBuddizBindings;
using gifTizBindings;
using InAppBilling;

namespace TordeNo.Menu {
	class MenuWorld : GenericMenu {
		private int faceSize=44;

		public override void Initialize() {
		}
		public override void Update(TordeNoTime gameTime) {
			// Back from the button arrives here one frame later, because the button only sets
			// g.backPressed.
			if(g.backPressed) {
				g.backPressed=false;
				g.menuManager.back();
				Sound.playSfx(Sound.back);
			}

			string key;
			if(MenuGenerator.RtUpdate(out key)) {
				if(key.StartsWith("world")) {
					Sound.playSfx(Sound.accept);
					g.currentWorld = cpp.atoi(key.Substring(5))-1;
					g.menuManager.addMenu(new MenuLevel());
				}
				switch(key) {
					case "back":
						g.backPressed=true;
						break;
				}
			}
		 base.Update(gameTime);
		}
		/// <summary>
		/// A friend counts for a world when the last three digits of their score, divided by ten,
		/// equal the index; for example, score 1025 gives 25, then 2, which is world index 2. Zero
		/// or negative scores are excluded, and a null friend list yields an empty list.
		/// </summary>
		private List<FacebookUserData> getUsersAtWorld(int nWorld) {
			int x;
			List<FacebookUserData> facebookUsers = TordeNo.g.facebook.getFriendList();
			List<FacebookUserData> ret = new List<FacebookUserData>();
			if(facebookUsers!=null) for(x=0;x<facebookUsers.Count();x++) {
				int npuntos = (int)(facebookUsers[x].score%1000);
				if(((npuntos/10) == nWorld)&&(facebookUsers[x].score>0)) { 
					ret.Add(facebookUsers[x]);
				}
			}
			return ret;
		}
		void renderOptions(TordeNoTime gameTime) {
			int y;
			int x;
			int yStep=180;
			int yStart=120;
			x=g.guiWidth/2;
			for(int i=0;i<g.CurrentWorlds;i++) {
				// Even indices go 90 left of centre and odd ones 90 right; each pair shares a row
				// 180 lower, so i = 3 lands at centre + 90, y = 300.
				x=g.guiWidth/2 - 90*(i%2==0?1:-1);
				y=yStart + (i/2)*yStep;
				int j;
				Rectangle framer=CyraTia.worldNormalFrame;
				// A world counts as locked when its first level is locked.
				if(g.progress.isLevelLocked(i,0))
					framer=CyraTia.worldLockedFrame;
				Rectangle r;
				int faceCount;
				int xFace;
				r=new Rectangle(x-framer.Width/2+22,y+22,110,110);
				g.guiSpriteBatch.Draw(MenuGfx.tex,r,MenuGfx.world[i],Color.White);
				g.guiSpriteBatch.Draw(CyraTia.tex,new Vector2(x-framer.Width/2,y),framer,Color.White);
				g.menuFont.setScale(0.5f);
				g.menuFont.print(g.guiSpriteBatch,x,y+framer.Height/2-12,"WORLD "+(i+1),PrintFlags.CENTER);
				if(g.progress.isLevelLocked(i,0)) {
					g.guiSpriteBatch.Draw(CyraTia.tex,new Vector2(x-CyraTia.padlock.Width/2,y+44),CyraTia.padlock,Color.White);
				}

				InvisibleButton.place("world"+(i+1),r,false);

			 	List<FacebookUserData> playersOnThisWorld = getUsersAtWorld(i);
				faceCount = playersOnThisWorld.Count();
				if(faceCount>3) faceCount=3;
				for(j=0;j<faceCount;j++) {
					// The faces are centred on x with a 54-unit pitch; three faces start at x -
					// 81, x - 27 and x + 27, before the extra 6.
					xFace = x-(faceCount)*(faceSize+10)/2 + j*(faceSize+10);
					GTools.renderFacebookFace(xFace+6,y+133,playersOnThisWorld[j],faceSize);
				}
			}

			CyraTia.addBackButton("back",110,720);
		}
		public override void Draw(TordeNoTime gt) {
			MenuMain.drawBackground(true);
			MenuGenerator.RtDraw();
			renderOptions(gt);
		}
	}
}
