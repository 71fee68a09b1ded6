/*
 * Shows a scrolling list of trophies, each as a progress bar with a star and a percentage.
 * Free-drag deltas are summed into yOffset in Update, and renderTrophies clamps that offset to the
 * list's height before drawing. The rows are clipped to a band of the screen by a scissor
 * rectangle. Arrow hints appear when more rows lie above or below.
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
	class MenuTrophies : GenericMenu {
		/// <summary>
		/// Scroll offset in GUI units: 0 shows the top of the list and negative values scroll down.
		/// It is clamped only when drawing.
		/// </summary>
		float yOffset=0;

		public override void Initialize() {
			yOffset=0;
		}
		public override void Update(TordeNoTime gameTime) {
			if(TordeNo.g.backPressed) {
				TordeNo.g.backPressed=false;
				TordeNo.g.menuManager.back();
			}
			foreach(GestureSample gs in GestureManager.gestureList) {
				if(gs.GestureType == GestureType.FreeDrag) {
					yOffset+=gs.Delta.Y;
				}
			}
			String key;
			if(MenuGenerator.RtUpdate(out key)) {
				// A key "worldN" opens the level menu for world index N-1; for example, "world3"
				// sets currentWorld to 2.
				if(key.StartsWith("world")) {
					Sound.playSfx(Sound.accept);
					g.currentWorld = cpp.atoi(key.Substring(5))-1;
					g.menuManager.addMenu(new MenuLevel());
				}
				switch(key) {
					case "back":
						Sound.playSfx(Sound.back);
						TordeNo.g.backPressed=true;
						break;
				}
			}
		 base.Update(gameTime);
		}
		/// <summary>
		/// The fill bar is the empty bar's rectangle narrowed by progress; for example, progress
		/// 0.4 on a 300-wide bar draws 120 pixels. The percentage is truncated, so 0.999 shows 99%.
		/// Only the first two lines of the description are printed.
		/// </summary>
		public static void renderTrophy(int y,Trophy tr) {
			if(tr==null) return;

			int xTrophies;
			int xPercent;
			Rectangle r=CyraTia.emptyAchievement;
			Rectangle rt;
			rt = new Rectangle(TordeNo.g.guiWidth/2-r.Width/2,y,r.Width,r.Height);

			g.guiSpriteBatch.Draw(CyraTia.tex,rt,r,Color.White);
			float progress=TrophyManager.getProgress(tr.trophyType);
			rt.Width=(int)(rt.Width*progress);
			g.guiSpriteBatch.Draw(CyraTia.tex,rt,CyraTia.fullAchievement,Color.White);
			if(progress>=1) {
				g.guiSpriteBatch.Draw(CyraTia.tex,new Vector2(68,y+12),CyraTia.fullStar,Color.White);
			} else {
				g.guiSpriteBatch.Draw(CyraTia.tex,new Vector2(68,y+12),CyraTia.emptyStar,Color.White);
			}
			xTrophies=232;
			string[] arr = tr.desc.ToUpper().Split('\n');
			g.menuFont.setScale(0.5f);
			if(arr.Length==1) {
				g.menuFont.print(g.spriteBatch,xTrophies,y+32,arr[0],PrintFlags.CENTER);
			} else {
				g.menuFont.print(g.spriteBatch,xTrophies,y+22,arr[0],PrintFlags.CENTER);
				g.menuFont.print(g.spriteBatch,xTrophies,y+44,arr[1],PrintFlags.CENTER);
			}
			xPercent=374;
			g.menuFont.print(g.spriteBatch,xPercent,y+32,String.Format("{0}%",(int)(progress*100.0f)),PrintFlags.CENTER);
		}
		void renderTrophies(TordeNoTime gameTime) {
			int yList=98;
			int y=120;
			g.guiSpriteBatch.End();

			// Converts the band from GUI y = 100 to guiHeight - 155 into screen pixels, so trophy
			// rows drawn outside it are cut off.
			Vector2 s0 = GTools.guiToScreen(new Vector2(0,100));
			Vector2 s1 = GTools.guiToScreen(new Vector2(0,g.guiHeight-155));
			g.GraphicsDevice.ScissorRectangle = new Rectangle(0,(int)s0.Y,g.screenWidth,(int)(s1.Y-s0.Y));
			RasterizerState rs = new RasterizerState {
				ScissorTestEnable=true,
				CullMode = CullMode.None
			};

			GTools.beginGuiSpriteBatch(SpriteSortMode.Deferred,BlendState.NonPremultiplied,SamplerState.LinearWrap,DepthStencilState.Default,rs);

			Vector2 h = GTools.screenToGui(new Vector2(0,g.GraphicsDevice.ScissorRectangle.Height));
			List<Trophy> trophyList = TrophyManager.getAvailableTrophyList();

			// The largest scroll distance is the list height (98 per row) minus the visible
			// height, plus a 16-unit margin. For example, 10 rows and a 545-unit window give 451,
			// so yOffset stays in [-451, 0]. If the list fits the window, max is negative and the
			// two clamps leave yOffset at 0.
			int max = trophyList.Count()*yList - (int)h.Y + 16;
			if(yOffset<-max) yOffset=-max;
			if(yOffset>0) yOffset=0;

			for(int i=0;i<trophyList.Count;i++) {
				renderTrophy(y+yList*i+(int)yOffset,trophyList[i]);
			}

			// The scissor batch must end before the rasterizer state is disposed and a plain batch
			// is begun again for the arrows.
			g.guiSpriteBatch.End();
			rs.Dispose();
			GTools.beginGuiSpriteBatch(SpriteSortMode.Deferred,null,null,null,null);

			// The up hint shows once scrolled away from the top, and the down hint shows while the
			// bottom limit is not reached.
			if(yOffset!=0)g.guiSpriteBatch.Draw(CyraTia.tex,new Vector2(g.guiWidth/2-CyraTia.swipeUp.Width/2,67),CyraTia.swipeUp,Color.White);
			if(yOffset>-max)g.guiSpriteBatch.Draw(CyraTia.tex,new Vector2(g.guiWidth/2-CyraTia.swipeUp.Width/2,627),CyraTia.swipeDown,Color.White);
		}
		public override void Draw(TordeNoTime gt) {
			MenuMain.drawBackground(false);
			MenuMain.drawTransparentContainer(130);
			MenuGenerator.RtDraw();
			renderTrophies(gt);
			CyraTia.addBackButton("back",110,720);
		}
	}
}
