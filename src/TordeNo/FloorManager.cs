using System;
using System.Linq;

using Microsoft.Xna.Framework;

namespace TordeNo
{
	static class FloorManager
	{
		/// <summary>
		/// 65×65 vertices describe 64×64 cells; the index is x + y·65.
		/// </summary>
		public static float[] height = new float[65 * 65];

		public static void initialize()
		{
			for (int i = 0; i < height.Length; i++)
				height[i] = 0;
		}

		/// <summary>
		/// The array is kept by reference, not copied, and must hold exactly 65·65 values.
		/// </summary>
		public static void setHeightArray(float[] arr)
		{
			if (arr.Length != 65 * 65)
				throw new Exception("Wrong size");

			height = arr;
		}

		private static float getIHeightAt(int x, int y)
		{
			return height[x + y * (65)];
		}

		public static float getHeightAt(Vector2 v)
		{
			return getHeightAt(v.X, v.Y);
		}

		public static float getHeightAt(float x, float y)
		{
			// Outside [0, 64] the return is −1, which callers cannot tell apart from a real height
			// of −1.
			if (x < 0f || x > 64f) return -1f;
			if (y < 0f || y > 64f) return -1f;

			int ix, iy;
			ix = Math.Min((int)x, 63);
			iy = Math.Min((int)y, 63);
			float factx = x - ix;
			float facty = y - iy;

			float h0, h1, h2, h, d1, d2;

			// Each cell is split along its diagonal into two triangles; below the diagonal it is a
			// flat plane through the (0,0) corner.
			if (factx + facty < 1f)
			{
				// bottomleft
				h0 = getIHeightAt(ix + 0, iy + 0);

				// topleft
				h1 = getIHeightAt(ix + 0, iy + 1);

				// bottomright
				h2 = getIHeightAt(ix + 1, iy + 0);

				// distance from ipoint a
				d1 = (h2 - h0) * factx;

				// distance from ipoint b
				d2 = (h1 - h0) * facty;

				// final distance
				h = h0 + d1 + d2;

				return h;
			}

			// ay no me lío y lo hago por copy paste
			float h3;

			// topright
			h3 = getIHeightAt(ix + 1, iy + 1);

			// topleft
			h1 = getIHeightAt(ix + 0, iy + 1);

			// bottomright
			h2 = getIHeightAt(ix + 1, iy + 0);

			// distance from ipoint a
			d1 = (h1 - h3) * (1f - factx);

			// distance from ipoint b
			d2 = (h2 - h3) * (1f - facty);

			// final distance
			return h3 + d1 + d2;
		}

		/// <summary>
		/// Raises by the full maxDelta inside minRadii, by a linear fade down to 0 at maxRadii, and
		/// not at all beyond it; a negative maxDelta lowers the ground.
		/// </summary>
		public static void applyFloorMovement(Vector2 pos, float minRadii, float maxRadii, float maxDelta)
		{
			// Min and max
			for (int iy = 0; iy <= 64; iy++)
				for (int ix = 0; ix <= 64; ix++)
				{
					Vector2 p2 = new Vector2(ix, iy);
					float d = Vector2.Distance(p2, pos);

					// No change at all
					if (d > maxRadii)
						continue;

					// Full change
					if (d < minRadii)
					{
						height[ix + iy * 65] += maxDelta;
						continue;
					}

					// Partial change: interpolation
					if (minRadii != maxRadii)
					{
						float distAcum = (d - minRadii) / (maxRadii - minRadii);
						height[ix + iy * 65] += (1f - distAcum) * maxDelta;
					}
				}
		}
	}
}
