/*
 * Float rectangle kept as origin plus size, with edges and center computed on every read; for X=2
 * and Width=4, x2 is 6 and centerX is 4.
 */
namespace TordeNo
{
	[System.Diagnostics.DebuggerDisplay("x1={x1} x2={x2} y1={y1} y2={y2}")]

	public struct RectangleF
	{
		public float X;
		public float Y;
		public float Width;
		public float Height;
		
		
		public float x1 { get { return X; } }
		public float y1 { get { return Y; } }
		public float x2 { get { return X + Width; } }
		public float y2 { get { return Y + Height; } }
		public float centerX { get { return X + Width * 0.5f; } }
		public float centerY { get { return Y + Height * 0.5f; } }
		
	}
}
