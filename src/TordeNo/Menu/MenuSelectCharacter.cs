/*
 * Runs the character picker: four animal models spin in a 2x2 grid, each covered by an invisible
 * tap button of the same name, and a tapped key either selects the animal or tries to buy it.
 * Update reads the taps and writes the choice and ownership flags into g.cfg. Draw uses those
 * flags to highlight the selected frame and to lock unowned animals. The back button only raises
 * g.backPressed, so the menu closes at the top of the next Update.
 */
using System;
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
	class MenuSelectCharacter : GenericMenu {
		/// <summary>
		/// One player per animal, in the order cow, pig, rooster, cat; renderOptions relies on
		/// these indices for grid positions.
		/// </summary>
		DorrarenAnimationPlayer[] anim;

		public override void Initialize() {
			anim = new DorrarenAnimationPlayer[4];
			anim[0] = new DorrarenAnimationPlayer(g.model.cow);
			anim[0].setAnimation(Anim.Wait);

			anim[1] = new DorrarenAnimationPlayer(g.model.pig);
			anim[1].setAnimation(Anim.Wait);

			anim[2] = new DorrarenAnimationPlayer(g.model.rooster);
			anim[2].setAnimation(Anim.Wait);

			anim[3] = new DorrarenAnimationPlayer(g.model.cat);
			anim[3].setAnimation(Anim.Wait);
		}

		/// <summary>
		/// The flag is passed by ref, so setting gotAnimal writes straight into the g.cfg field the
		/// caller named. If the animal is already owned, the first branch is skipped and it is just
		/// selected. If cash is short, the purchase menu opens and gotAnimal stays false, so
		/// nothing is selected and this menu stays open.
		/// </summary>
		void processTapPurchasableAnimal(int price,ref bool gotAnimal,PlayerType animal) {
			if(!gotAnimal) {
				if(InAppHelper.getRemainingCash() >= price) {
					Sound.playSfx(Sound.pickPowerup);
					InAppHelper.consumeCash(price);
					gotAnimal=true;
				} else {
					g.menuManager.addMenu(new MenuPurchase());
					Sound.playSfx(Sound.accept);
				}

			}
			// Runs after a successful buy as well, so one tap both pays and selects.
			if(gotAnimal) {
				g.cfg.selectedAnimal = animal;
				g.menuManager.back();
				Sound.playSfx(Sound.accept);
			}
		}

		public override void Update(TordeNoTime gameTime) {
			String key;
			// Handled before the taps so that a "back" raised last frame closes this menu first.
			if(g.backPressed) {
				g.backPressed=false;
				g.menuManager.back();
			}
			if(MenuGenerator.RtUpdate(out key)) {
			 switch(key) {
					// The cow needs no purchase, so it is selected at once.
					case "cow":
					 g.cfg.selectedAnimal = PlayerType.Cow;
					 g.menuManager.back();
					 Sound.playSfx(Sound.accept);
					 break;
					case "cat":
						processTapPurchasableAnimal(50,ref g.cfg.gotCat,PlayerType.Cat);
						break;
				 case "pig":
						processTapPurchasableAnimal(50,ref g.cfg.gotPig,PlayerType.Pig);
						break;
				 case "rooster":
						processTapPurchasableAnimal(50,ref g.cfg.gotRooster,PlayerType.Rooster);
						break;


					case "back":
						Sound.playSfx(Sound.back);
						// Only raises the flag; the menu closes at the start of the next Update.
						g.backPressed=true;
						break;
			 }
			}
		 base.Update(gameTime);
		}


		void renderOptions(TordeNoTime gameTime) {
			Rectangle r = CyraTia.ribbon;
			Rectangle rframe = new Rectangle(0,90,r.Width,r.Height);
			g.guiSpriteBatch.Draw(CyraTia.tex,rframe,r,Color.White);
			g.menuFont.setScale(0.7f);
			g.menuFont.print(g.spriteBatch,g.guiWidth/2,134,"SELECT A CHARACTER",PrintFlags.CENTER);
			g.GraphicsDevice.Clear(Color.Black);
			g.guiSpriteBatch.End();
			GTools.beginGuiSpriteBatch(SpriteSortMode.Deferred,null,null,null,null);

			MenuPopups.setupPerspective3D();
			// The rotation angle is the elapsed time in seconds, so each model turns one radian
			// per second, all in step.
			float seconds=g.tordeNoTime.totalMilis/1000.0f;
			// Models sit at x = -1 or 1 (left/right) and y = 0.3 or -1.8 (top/bottom), three units
			// in front of the camera, matching the button grid below.
			Matrix worldMatrix = Matrix.CreateRotationY(seconds)*Matrix.CreateTranslation(-1,0.3f,-3);
			anim[0].update(g.tordeNoTime.secondsThisFrame);
			anim[0].render(g.GraphicsDevice,g.cameraProjectionMatrix,g.cameraViewMatrix,worldMatrix,null);
			worldMatrix = Matrix.CreateRotationY(seconds)*Matrix.CreateTranslation(1,0.3f,-3);
			anim[1].update(g.tordeNoTime.secondsThisFrame);
			anim[1].render(g.GraphicsDevice,g.cameraProjectionMatrix,g.cameraViewMatrix,worldMatrix,null);
			worldMatrix = Matrix.CreateRotationY(seconds)*Matrix.CreateTranslation(-1,-1.8f,-3);
			anim[2].update(g.tordeNoTime.secondsThisFrame);
			anim[2].render(g.GraphicsDevice,g.cameraProjectionMatrix,g.cameraViewMatrix,worldMatrix,null);
			worldMatrix = Matrix.CreateRotationY(seconds)*Matrix.CreateTranslation(1,-1.8f,-3);
			anim[3].update(g.tordeNoTime.secondsThisFrame);
			anim[3].render(g.GraphicsDevice,g.cameraProjectionMatrix,g.cameraViewMatrix,worldMatrix,null);


			// Top-left corners of the 2x2 button grid; the 130x120 buttons use the same names
			// Update switches on.
			int x1=90;
			int x2=260;
			int y1=270;
			int y2=440;
			InvisibleButton.place("cow",x1,y1,130,120,false);
			InvisibleButton.place("pig",x2,y1,130,120,false);
			InvisibleButton.place("rooster",x1,y2,130,120,false);
			InvisibleButton.place("cat",x2,y2,130,120,false);
			g.menuFont.setScale(0.7f);

			r = getFrameType(PlayerType.Cow);
			// The frame's bottom edge sits at y1 + 137 whatever the frame height, so selected and
			// normal frames line up at the bottom.
			rframe = new Rectangle(x1-15,y1-r.Height+137,r.Width,r.Height);
			g.guiSpriteBatch.Draw(CyraTia.tex,rframe,r,Color.White);

			r = getFrameType(PlayerType.Pig);
			rframe = new Rectangle(x2-15,y1-r.Height+137,r.Width,r.Height);
			g.guiSpriteBatch.Draw(CyraTia.tex,rframe,r,Color.White);

			if(!g.cfg.gotPig) {
				// Unowned animals get a padlock and the price of 50, the same amount
				// processTapPurchasableAnimal charges.
				g.guiSpriteBatch.Draw(CyraTia.tex,new Vector2(x2+37,y1+50),CyraTia.padlockBig,Color.White);
				g.menuFont.print(g.guiSpriteBatch,x2+r.Width/2-12,y1+110,"50⌂",PrintFlags.CENTER);
			}

			r = getFrameType(PlayerType.Rooster);
			rframe = new Rectangle(x1-15,y2-r.Height+137,r.Width,r.Height);
			g.guiSpriteBatch.Draw(CyraTia.tex,rframe,r,Color.White);

			if(!g.cfg.gotRooster) {
				g.guiSpriteBatch.Draw(CyraTia.tex,new Vector2(x1+37,y2+50),CyraTia.padlockBig,Color.White);
				g.menuFont.print(g.guiSpriteBatch,x1+r.Width/2-12,y2+110,"50⌂",PrintFlags.CENTER);
			}

			r = getFrameType(PlayerType.Cat);
			rframe = new Rectangle(x2-15,y2-r.Height+137,r.Width,r.Height);
			g.guiSpriteBatch.Draw(CyraTia.tex,rframe,r,Color.White);

			if(!g.cfg.gotCat) {
				g.guiSpriteBatch.Draw(CyraTia.tex,new Vector2(x2+37,y2+50),CyraTia.padlockBig,Color.White);
				g.menuFont.print(g.guiSpriteBatch,x2+r.Width/2-12,y2+110,"50⌂",PrintFlags.CENTER);
			}


			CyraTia.addBackButton("back",110,720);

			GTools.printRemainingAnkhs(0,g.guiHeight-120);
		}
		/// <summary>
		/// Returns the highlighted frame only for the animal now in g.cfg.selectedAnimal.
		/// </summary>
		Rectangle getFrameType(PlayerType pt) {
			if(g.cfg.selectedAnimal == pt)
				return CyraTia.charFrameSelected;
			return CyraTia.charFrameNormal;
		}
		public override void Draw(TordeNoTime gt) {
			MenuMain.drawBackground(true);
			MenuGenerator.RtDraw();
			renderOptions(gt);
		}
	}
}
