/*
 * Draws a full-screen ad for another game with TRY, MORE GAMES and either EXIT or NO, THANKS,
 * depending on whether it is the exit ad. It is made active by storing it in g.ownAdsControl and
 * closed by clearing that field.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;


using Snippets;
using TordeNo.Gui;
using TordeNo.Menu;

namespace TordeNo
{
	class OwnAdsRenderer : OwnAdsControlHelper
	{
		public OwnAdsRenderer(AdElement ad, bool _isExitAd)
		{
			this.ad = ad;
			this.isExitAd = _isExitAd;
			// Counts every creation, through the constructor or startDisplayAd.
			++adShownCount;
		}

		public void Initialize()
		{

		}

		protected override void playBackSound()
		{
			Sound.playSfx(Sound.back);
		}

		public static OwnAdsRenderer startDisplayAd(AdElement ad, bool isExitAd)
		{
			OwnAdsRenderer oads = new OwnAdsRenderer(ad, isExitAd);
			g.ownAdsControl = oads;
			return oads;
		}

		protected override void dismissAd()
		{
			g.ownAdsControl = null;
		}

		private void renderOptions(TordeNoTime gameTime)
		{
			int piY = 95;
			int yPos = 490;
			int XMID = g.guiWidth / 2;

			if (ad != null && ad.tex != null)
			{
				// Button "Try"
				const int yStart = 105;
				const int xStart = 44;
				Rectangle rBg = new Rectangle(xStart, yStart, 392, 392);
				g.guiSpriteBatch.Draw(ad.tex, rBg, Color.White);
				// An invisible button with the same "try" id covers the image, so tapping the
				// picture works like the TRY button.
				InvisibleButton.place("try", rBg);
			}

			OptionButton.drawExpandedButton("try", "TRY OUR FREE GAME", XMID, yPos, 478);
			// Buttons are stacked every 95 pixels, at y=490, 585 and 680.
			OptionButton.drawExpandedButton("moreGames", "MORE GAMES", XMID, yPos + piY, 360);
			if (isExitAd)
				OptionButton.drawExpandedButton("exit", "EXIT", XMID, yPos + piY * 2, 360);
			else
				OptionButton.drawExpandedButton("back", "NO, THANKS", XMID, yPos + piY * 2, 360);
		}

		public override void Draw(TordeNoTime gt)
		{
			GTools.beginGuiSpriteBatch(SpriteSortMode.Deferred, null, null, null, null);

			// Trick to draw vertical background
			MenuMain.drawBackground(true);

			MenuGenerator.RtDraw();
			renderOptions(gt);
			g.spriteBatch.End();
		}

	}
}
