/*
 * Drives timed banners that slide down from above the screen, wait, and slide back up. The owner
 * calls render each frame. render advances the timer, works out the banner's y position from the
 * current phase, and hands it to the subclass's customRender. render returns false once the popup
 * has ended, so the owner can drop it. Subclasses supply only the drawing: a text banner or a
 * trophy banner.
 */
using OpenTK.Input;
using OpenTK.Graphics;
using OpenTK.Graphics.ES20;
using Snippets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TordeNo;
using TordeNo.Menu;
using TordeNo.Gui;

namespace TordeNo
{
	internal abstract class IngameGenericPopup
	{
		public enum Status {
			Entering,
			Pausing,
			Quitting,
			Ended
		}
		public Status status = Status.Entering;
		
		public float currentTime = 0;
	
		public abstract void customRender(int y);
		
		/// <summary>
		/// Phases last 1 s entering, 5 s pausing and 1 s quitting. The timer resets to zero at each
		/// change, and any overshoot is discarded. Time only advances on frames where render is
		/// called.
		/// </summary>
		void update()
		{
			currentTime += g.tordeNoTime.secondsThisFrame;
			switch (status) {
			case Status.Entering:
				if (currentTime > 1.0f) {
					currentTime = 0.0f;
					status = Status.Pausing;
				}
				break;
			case Status.Pausing:
				if (currentTime > 5.0f) {
					currentTime = 0.0f;
					status = Status.Quitting;
				}
				break;
			case Status.Quitting:
				if (currentTime > 1.0f) {
					currentTime = 0.0f;
					status = Status.Ended;
				}
				break;
			}
		}
		
		public bool render()
		{
			int yPos = 0;
			update();
			
			int banner;
			// Sets the slide distance. At rest the banner sits at y=80 while adverts are shown and
			// at y=0 once they are purchased away.
			if (g.cfg.noAdvertsPurchased == false) {
				banner = 160;
			} else {
				banner = 80;
			}	
			switch (status) {
			case Status.Entering:
				// For example, with adverts shown and 0.5 s into entering, y = −80 + 80 = 0.
				yPos = -80 + (int)(currentTime * banner);
				break;
			case Status.Pausing:	
				yPos = -80 + banner;
				break;
			case Status.Quitting:
				// This reverses the entering slide, moving from the rest position back to −80 as
				// currentTime goes from 0 to 1.
				yPos =  -80 + (int)((1 - currentTime) * banner);
				break;
			case Status.Ended:
				return false;
			}	
			customRender(yPos);
			return true;
		}
	}
	
	internal class GenericTextPopup : IngameGenericPopup
	{
		string text;
		public GenericTextPopup(string str)
		{
			text = str;
		}
		
		public override void customRender(int y)
		{
			Rectangle buttonRect = CyraTia.fullAchievement;
			Rectangle destRect = new Rectangle(g.guiWidth / 2 - buttonRect.Width / 2, y , buttonRect.Width, buttonRect.Height);
	
			g.guiSpriteBatch.Draw(CyraTia.tex, destRect, buttonRect, Color.White);
			int xPos = g.guiWidth / 2;
			// Text is centred 22 px below the banner's top.
			g.menuFont.print(g.spriteBatch, xPos, y + 22, text, PrintFlags.AddCenterW | PrintFlags.AddCenterH);
		}
	}
	
	internal class TrophyPopup : IngameGenericPopup
	{
		/// <summary>
		/// Must be set before the first render, because customRender looks the trophy up by this
		/// type.
		/// </summary>
		public TrophyType type;

		public override void customRender(int y)
		{
			Trophy trophy = TrophyManager.getTrophyByType(type);
			MenuTrophies.renderTrophy(y, trophy);			
		}
	}
}
