using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets
{
	/// <summary>
	/// Bitmap font drawn with a SpriteBatch from one texture: a grid of cellW x cellH cells, cols a
	/// row, glyphs in character order from ' ' (32) to 127, each left-aligned in its cell. Each glyph
	/// advances its width (up to its cell's last opaque column, measured at load, scaled) plus
	/// interletterSpace; ' ' advances spaceWidth. The scale set by setScale (times the base scale)
	/// always applies; the default colour applies with PrintFlags.Colorize (without it the text is
	/// white, faded by the default colour's alpha) and setAlpha with PrintFlags.Alpha.
	/// </summary>
	public class KFont2
	{
	/// <summary>
	/// Draws (batch != null) or only measures (batch == null) a glyph the font lacks at x, y and
	/// returns its unscaled width.
	/// </summary>
	public delegate int NonPrintableCharacterCallback(SpriteBatch batch, int x, int y, Vector2 scale, char ch);
	
	public int interletterSpace;
	public int spaceWidth;
	public int fixedFontSize;
	
	private Texture2D tex;
	private int cellW, cellH, cols, nGlyphs;
	private int[] widths;
	private Vector2 scale = Vector2.One;
	private Vector2 baseScale = Vector2.One;
	private Color defaultColor = Color.White;
	private float alpha = 1;
	private NonPrintableCharacterCallback nonPrintableCallback;
	
	/// <summary>
	/// Callers pass 4 ("36 chars"); the grid always holds ' ' to 127, so nothing depends on it.
	/// </summary>
	public KFont2(int charset)
	{
	}
	
	public void loadDorrarenFont(ContentManager content, string name, int cellWidth, int cellHeight, int columns)
	{
		tex = content.Load<Texture2D>(name);
		cellW = cellWidth;
		cellH = cellHeight;
		cols = columns;
		nGlyphs = cols * (tex.Height / cellH);
		spaceWidth = cellW / 2;
		fixedFontSize = cellW;
		Color[] px = new Color[tex.Width * tex.Height];
		tex.GetData(px);
		widths = new int[nGlyphs];
		for (int n = 0; n < nGlyphs; n++)
			for (int cx = 0; cx < cellW; cx++)
				for (int cy = 0; cy < cellH; cy++)
					if (px[(n / cols * cellH + cy) * tex.Width + n % cols * cellW + cx].A != 0)
						widths[n] = cx + 1;
	}
	
	public void setNonPrintableCharacterCallback(NonPrintableCharacterCallback callback)
	{
		nonPrintableCallback = callback;
	}
	
	public void setScale(float s)
	{
		setScale(s, s);
	}
	
	public void setScale(float sx, float sy)
	{
		scale = new Vector2(sx, sy);
	}
	
	public void setBaseScale(Vector2 s)
	{
		baseScale = s;
	}
	
	public void setDefaultColor(Color c)
	{
		defaultColor = c;
	}
	
	public void setAlpha(float a)
	{
		alpha = a;
	}
	
	public int getFontHeight(Vector2 s)
	{
		return (int)(cellH * s.Y);
	}
	
	public int getTextWidth(string text, PrintFlags flags = PrintFlags.None)
	{
		return (int)drawText(null, 0, 0, text, flags, Color.White, false);
	}
	
	public void print(SpriteBatch batch, int x, int y, StringBuilder text, PrintFlags flags = PrintFlags.None)
	{
		print(batch, x, y, text.ToString(), flags);
	}
	
	/// <summary>
	/// x is the left edge (the centre with Centered, the right edge with RightAlign), y the top
	/// (the middle with AddCenterH, the bottom with Bottom). Outline draws the text in black around
	/// it, Shadow in black 2 px down and right, ColorizeShadow that shadow in the default colour.
	/// Interline (line spacing) changes nothing for the one line printed.
	/// </summary>
	public void print(SpriteBatch batch, int x, int y, string text, PrintFlags flags = PrintFlags.None)
	{
		float px = x, py = y, h = cellH * scale.Y * baseScale.Y;
		float w = drawText(null, 0, 0, text, flags, Color.White, false);
		if ((flags & PrintFlags.Centered) != 0)
			px -= w / 2;
		if ((flags & PrintFlags.RightAlign) != 0)
			px -= w;
		if ((flags & PrintFlags.AddCenterH) != 0)
			py -= h / 2;
		if ((flags & PrintFlags.Bottom) != 0)
			py -= h;
		
		Color color = (flags & PrintFlags.Colorize) != 0 ? defaultColor : Color.White * (defaultColor.A / 255f);
		if ((flags & PrintFlags.Alpha) != 0)
			color *= alpha;
		Color black = Color.Black * (color.A / 255f);
		
		if ((flags & PrintFlags.Outline) != 0)
			for (int dx = -2; dx <= 2; dx += 2)
				for (int dy = -2; dy <= 2; dy += 2)
					if (dx != 0 || dy != 0)
						drawText(batch, px + dx, py + dy, text, flags, black, false);
		if ((flags & PrintFlags.Shadow) != 0)
			drawText(batch, px + 2, py + 2, text, flags, black, false);
		if ((flags & PrintFlags.ColorizeShadow) != 0)
			drawText(batch, px + 2, py + 2, text, flags, defaultColor, false);
		drawText(batch, px, py, text, flags, color, true);
	}
	
	/// <summary>
	/// Draws one line with its left edge at x (batch == null only measures) and returns its width.
	/// Glyphs the font lacks go to the callback, which draws only on the main pass, not for
	/// shadows and outlines.
	/// </summary>
	private float drawText(SpriteBatch batch, float x, float y, string text, PrintFlags flags, Color color, bool mainPass)
	{
		Vector2 s = scale * baseScale;
		bool fixedFont = (flags & PrintFlags.FixedFont) != 0;
		float px = x;
		for (int i = 0; i < text.Length; i++)
		{
			char ch = text[i];
			int n = ch - ' ';
			float advance = 0;
			if (i > 0)
				px += interletterSpace;
			if (ch == ' ')
				advance = spaceWidth * s.X;
			else if (n > 0 && n < nGlyphs)
			{
				advance = widths[n] * s.X;
				if (batch != null)
				{
					Rectangle src = new Rectangle(n % cols * cellW, n / cols * cellH, cellW, cellH);
					float gx = fixedFont ? px + (fixedFontSize * s.X - advance) / 2 : px;
					batch.Draw(tex, new Vector2(gx, y), src, color, 0, Vector2.Zero, s, SpriteEffects.None, 0);
				}
			}
			else if (nonPrintableCallback != null)
				advance = nonPrintableCallback(mainPass ? batch : null, (int)px, (int)y, s, ch) * s.X;
			if (fixedFont)
				advance = fixedFontSize * s.X;
			px += advance;
		}
		return px - x;
	}
	}
}
