/*
 * Draws the bottom HUD board: background, minimap, map frame, coconut counter, lives and, in
 * Normal games only, the score, followed by the pause button and, for other game types, a fading
 * level banner. drawScoreboard expects the GUI sprite batch to be already begun; it ends the batch
 * around MiniMap.render and begins it again. The texts live in reused StringBuilders refreshed on
 * every draw, and the shown score eases toward the real one. scoreScaleTime, set from outside,
 * briefly enlarges and lifts the eaten-coconut count.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Text;
using TordeNo;
using Snippets;

namespace TordeNo
{
	static class ScoreboardRender
	{
		static StringBuilder coconutsFractionText = new StringBuilder(64);
		static StringBuilder totalCoconutsText = new StringBuilder(64);
		static StringBuilder eatenCoconutsText = new StringBuilder(64);
		static string slashText = "/";

		/// <summary>
		/// Icon rectangle from the latest drawScoreboard; it is empty before the first draw.
		/// </summary>
		public static Rectangle getCoconutScorePosition()
		{
			return lastCoconutScorePosition;
		}

		static void drawCoconutsRemaining()
		{
			g.ingameFont.fixedFontSize = 15;
			int x = 353;
			int y = g.guiHeight - 49;
			g.ingameFont.print(g.guiSpriteBatch, x, y, slashText, PrintFlags.AnchorRight | PrintFlags.FixedFont);
			g.ingameFont.print(g.guiSpriteBatch, x + 12, y, totalCoconutsText, PrintFlags.FixedFont);

			x -= 36;
			// A scoreScaleTime of 0.5 lifts the count 20 pixels at scale 2; the time then drops by
			// the frame's seconds down to 0.
			int rise = (int)(scoreScaleTime * 40f);
			g.ingameFont.setScale(1 + scoreScaleTime * 2);
			g.ingameFont.print(g.guiSpriteBatch, x, y - rise, eatenCoconutsText,
				PrintFlags.AnchorRight | PrintFlags.FixedFont | PrintFlags.AnchorMiddle);
			g.ingameFont.setScale(1);

			scoreScaleTime -= g.tordeNoTime.secondsThisFrame;
			if (scoreScaleTime < 0)
				scoreScaleTime = 0;
		}

		public static void drawScoreboard()
		{
			Rectangle r, r2;
			Texture2D tex;

			tex = CyraTia.tex;
			{
				r2 = CyraTia.igBoard2;
				int y = g.guiHeight - r2.Height;
				r = new Rectangle(0, y, r2.Width, r2.Height);
				g.guiSpriteBatch.Draw(tex, r, r2, Color.White);

				// MiniMap draws between ending the batch and restarting it.
				g.guiSpriteBatch.End();

				MiniMap.render();

				GTools.beginGuiSpriteBatch(SpriteSortMode.Deferred);

				r2 = CyraTia.igMapFrame;
				r = new Rectangle(12, y + 10, r2.Width, r2.Height);
				g.guiSpriteBatch.Draw(tex, r, r2, Color.White);

				updateScoreboardStrings();
				g.guiSpriteBatch.Draw(
					tex, 
					new Vector2(240, y + 104), 
					CyraTia.igContainer1, Color.White
				);
				g.guiSpriteBatch.Draw(
					tex, 
					new Vector2(240+14, y + 104 + 7), 
					CyraTia.igCoconutIcon, Color.White
				);
				// Kept for getCoconutScorePosition.
				lastCoconutScorePosition = new Rectangle(
					240+14, 
					y + 104 + 7,
					CyraTia.igCoconutIcon.Width, 
					CyraTia.igCoconutIcon.Height);

				drawCoconutsRemaining();

				g.guiSpriteBatch.Draw(
					tex, 
					new Vector2(240, y + 57), 
					CyraTia.igContainer1, Color.White
				);
				g.guiSpriteBatch.Draw(
					tex, 
					new Vector2(240+14, y + 57+8), 
					CyraTia.igLifeIcon, Color.White
				);

				g.ingameFont.print(g.guiSpriteBatch,
					240 + 62,
					y + 57 + 7,
					livesText);


				if (g.interPartida.type == PartidaType.Normal)
				{
					g.guiSpriteBatch.Draw(
						tex, 
						new Vector2(227, y + 17),
						CyraTia.igContainer2, Color.White
					);

					g.ingameFont.fixedFontSize = 15;
					g.ingameFont.print(g.guiSpriteBatch, 
						227 + 105,
						y + 17 + 4,
						scoreText, PrintFlags.AnchorRight | PrintFlags.FixedFont);
				}

				g.guiSpriteBatch.Draw(
					tex, 
					new Rectangle(0, g.cfg.noAdvertsPurchased ? 2 : 82, 72, 72),
					CyraTia.pauseBtn, Color.White
				);
			}

			drawCurrentLevel();
		}

		static StringBuilder livesText = new StringBuilder(16);
		static StringBuilder scoreText = new StringBuilder(32);
		static StringBuilder currentLevelSB = new StringBuilder(16);

		/// <summary>
		/// Shown only for non-Normal games during the first 2 seconds of a life: opaque for one
		/// second, then alpha = 2 - t, e.g. 0.5 at 1.5 s. World 0 level 2 reads LEVEL 1-3.
		/// </summary>
		static void drawCurrentLevel()
		{
			float alpha;
			int offset = 80;

			if (g.interPartida.type == PartidaType.Normal)
				return;

			if (g.cfg.noAdvertsPurchased)
				offset = 0;

			if (g.partida.timeSinceLiveStart >= 2)
				return;
			
			if (g.partida.timeSinceLiveStart < 1)
				alpha = 1;
			else
				alpha = 2 - g.partida.timeSinceLiveStart;
			
			currentLevelSB.Clear().ConcatFormat("LEVEL {0}-{1}", g.currentWorld + 1, g.currentLevel + 1);
			RectangleDrawer.draw(
				g.guiSpriteBatch,
				new Rectangle(g.guiWidth / 2 - 130, offset, 260, 80),
				new Color(0, 0, 0, alpha)
			);
			g.menuFont.setDefaultColor(new Color(1, 1, 1, alpha));
			g.menuFont.print(g.guiSpriteBatch, 
				g.guiWidth / 2, offset + 20,
				currentLevelSB,PrintFlags.Centered | PrintFlags.AnchorMiddle
			);
		}

		static void updateScoreboardStrings()
		{
			livesText.Clear().ConcatFormat("{0} LIVES", g.interPartida.lives);

			int nextScore = g.interPartida.score;
			// Each call closes 1/40 of the gap, at least 0.05, clamped at the target, e.g. going
			// from 0 to 1000 first adds 25. A lower score restarts the count from 0.
			if (printedScore > nextScore)
			{
				printedScore = 0;
			}
			if (printedScore < nextScore)
			{
				float inc = (nextScore - printedScore) / 40f;
				if (inc < 0.05f)
					inc = 0.05f;
				printedScore += inc;
				if (printedScore > nextScore)
				{
					printedScore = nextScore;
				}
			}

			scoreText.Clear().ConcatFormat("Score:{0}", (int)printedScore);

			coconutsFractionText.Clear().ConcatFormat("{0}/{0}", g.level.nCoconuts);
			totalCoconutsText.Clear().ConcatFormat("{0}", g.level.nCoconuts);

			// Two digits when the total is under 100, e.g. 07, else three, e.g. 007.
			if (g.level.nCoconuts < 100)
				eatenCoconutsText.Clear().ConcatFormat("{0:00}", g.partida.eatenCoconuts);
			else
				eatenCoconutsText.Clear().ConcatFormat("{0:000}", g.partida.eatenCoconuts);
		}

		static float printedScore = 0;
		public static float scoreScaleTime = 0;
		static Rectangle lastCoconutScorePosition;
	}
}
