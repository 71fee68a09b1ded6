/*
 * Draws solid rectangles with a SpriteBatch by stretching and tinting an 8x8 all-white texture.
 * createTexture must run with a device before draw uses rectTex.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets
{
	public static class RectangleDrawer
	{
	public static Texture2D rectTex;
	
	public static void createTexture(GraphicsDevice dev)
	{
		if (dev == null)
			return;
		const int SIZE=8;
		rectTex = new Texture2D(dev, SIZE, SIZE);
		Color[] cols = new Color[SIZE*SIZE];
		
		int i;
		for (i = 0; i < SIZE*SIZE; i++)
			cols[i] = Color.White;
		
		rectTex.SetData(cols);
	}
	
	public static void draw(SpriteBatch batch, Rectangle rect, Color col, float depth = -1)
	{
		// -1 is the default; in both branches the texture is stretched over rect and tinted with
		// col.
		if (depth == -1)
			batch.Draw(rectTex, rect, col);
		else
			batch.Draw(rectTex, rect, null, col);
	}
	}
}
