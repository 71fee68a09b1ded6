/*
 * Keeps one shared fade level and draws a black full-screen overlay from it. fadeValue runs from 0
 * (black) to 1 (clear), and the overlay alpha is 255 minus fadeValue times 255, so 0.5 gives alpha
 * 127. Fade-in raises the level and fade-out lowers it by one unit per second. Both move only
 * while draw is called during play.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace TordeNo
{
	static class FadeoutManager
	{
		private static bool deadFadeout;
		private static bool initialFadein;
		private static float fadeValue;

		public static void initialize()
		{
			deadFadeout = false;
			initialFadein = false;
			fadeValue = 0;
		}

		public static void startEndFadeout()
		{
			if (deadFadeout == true)
				return;

			deadFadeout = true;
			// Jumps to fully clear so the fade-out starts from the top; a second call while
			// already fading is ignored by the check above.
			fadeValue = 1.0f;
		}
		
		public static void startInitialFadein()
		{
			initialFadein = true;
		}

		public static bool isFadingOut()
		{
			return deadFadeout;
		}

		public static bool isBlack()
		{
			return fadeValue <= 0f;
		}

		private static bool calculateFadeColor(Snippets.TordeNoTime kgt, out Color col)
		{
			col = new Color();

			if (g.status != FSMStatus.FSM_PLAYING)
				return false;

			// Fade in
			if (initialFadein == true)
			{
				fadeValue += kgt.secondsThisFrame * 1f;
				if(fadeValue >= 1.0f)
				{
					fadeValue = 1.0f;
					initialFadein = false;
				}
			}

			// Fade out y creo que ya puedes reiniciar el nivel desde otra clase :)
			if (deadFadeout == true)
			{
				fadeValue -= kgt.secondsThisFrame * 1f;

				// Terminar! Indicar que ha terminado
				if (fadeValue < 0f)
				{
					fadeValue = 0f;
					// Clearing the flag ends the fade-out while fadeValue stays 0, so isBlack
					// keeps returning true.
					deadFadeout = false;
				}
			}

			// Ignorar los fades en modo normal
			if (fadeValue >= 255f)
				return false;

			// Calcular color del fade
			col = new Color(0, 0, 0, (int)(255f - fadeValue * 255f));
			return true;
		}

		public static void draw(Snippets.TordeNoTime kgt)
		{
			Color col;
			if (calculateFadeColor(kgt, out col) == false)
				return;

			// Dibujar fadeout negro
			GTools.beginGuiSpriteBatch(SpriteSortMode.Deferred, null, null, null, null);
			Snippets.RectangleDrawer.draw(g.guiSpriteBatch, new Rectangle(0, 0, g.guiWidth, g.guiHeight), col);
			g.spriteBatch.End();
		}
	}
}
