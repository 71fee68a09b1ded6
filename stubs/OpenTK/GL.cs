// Stand-in for OpenTK.Graphics.ES20.GL.GetString: the GPU's name, as MonoGame reports it.
using Microsoft.Xna.Framework.Graphics;

namespace OpenTK.Graphics.ES20
{
	public enum All
	{
		Renderer = 0x1F01
	}

	public static class GL
	{
		public static string GetString(All name)
		{
			return GraphicsAdapter.DefaultAdapter.Description ?? "?!";
		}
	}
}
