using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TordeNo.Gui
{
	/// <summary>
	/// A nine-slice panel: the corners keep their size, the edges and the centre stretch.
	/// </summary>
	class NineWayButton
	{
		Texture2D tex;
		Rectangle src;
		Rectangle[] cuts;

		public NineWayButton(Texture2D tex, Rectangle src, Rectangle[] cuts)
		{
			this.tex = tex;
			this.src = src;
			this.cuts = cuts;
		}

		/// <summary>
		/// Returns the nine parts of a w x h image, row by row. A negative right or bottom counts
		/// from the far edge, so (32, -32, 32, -32) leaves 32 px corners.
		/// </summary>
		public static Rectangle[] createRectanglesFromCuttingPositions(int left, int right, int top, int bottom, int w, int h)
		{
			if (right < 0)
				right += w;
			if (bottom < 0)
				bottom += h;

			int[] xs = { 0, left, right, w };
			int[] ys = { 0, top, bottom, h };
			Rectangle[] rects = new Rectangle[9];
			for (int i = 0; i < 9; i++)
				rects[i] = new Rectangle(xs[i % 3], ys[i / 3], xs[i % 3 + 1] - xs[i % 3], ys[i / 3 + 1] - ys[i / 3]);
			return rects;
		}

		public void draw(SpriteBatch spr, int x, int y, int w, int h, Color col)
		{
			int[] xs = { x, x + cuts[0].Width, x + w - cuts[2].Width, x + w };
			int[] ys = { y, y + cuts[0].Height, y + h - cuts[6].Height, y + h };
			for (int i = 0; i < 9; i++)
			{
				Rectangle part = cuts[i];
				part.Offset(src.X, src.Y);
				spr.Draw(tex, new Rectangle(xs[i % 3], ys[i / 3], xs[i % 3 + 1] - xs[i % 3], ys[i / 3 + 1] - ys[i / 3]), part, col);
			}
		}
	}
}
