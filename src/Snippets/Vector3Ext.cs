/*
 * Maps 3D X and Z to 2D X and Y and back, with height set to zero.
 */
using Microsoft.Xna.Framework;

namespace Snippets
{
	public static class Vector3Extension
	{
		public static Vector2 asVector2(this Vector3 v3)
		{
			return new Vector2(v3.X, v3.Z);
		}
	}

	public static class Vector2Extension
	{
		public static Vector3 asVector3(this Vector2 v2)
		{
			return new Vector3(v2.X, 0f, v2.Y);
		}
	}
}
