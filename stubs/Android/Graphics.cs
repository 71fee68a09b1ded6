// Stand-in for Android.Graphics: a colour, a paint and a bitmap (compile-only: the JPEG path is never called).
using System.IO;

namespace Android.Graphics
{
	public struct Color
	{
		public static readonly Color Transparent = new Color();
	}

	public class Paint
	{
	}

	public class Bitmap
	{
		public enum Config
		{
			Argb8888
		}

		public enum CompressFormat
		{
			Jpeg
		}

		public static Bitmap CreateBitmap(int width, int height, Config config)
		{
			return new Bitmap();
		}

		public void CopyPixelsFromBuffer(Java.Nio.Buffer src)
		{
		}

		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			return false;
		}

		public void Recycle()
		{
		}

		public void Dispose()
		{
		}
	}
}
