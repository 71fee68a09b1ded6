using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets
{
	/// <summary>
	/// Debug 3D line drawer, begun and ended around the 3D pass. Nothing in the game adds a line,
	/// so a frame holds none and end draws nothing.
	/// </summary>
	public static class LineDrawer3D
	{
	public static void initialize(GraphicsDevice gd)
	{
	}
	
	public static void begin()
	{
	}
	
	public static void end(GraphicsDevice gd, Matrix projection, Matrix view)
	{
	}
	}
}
