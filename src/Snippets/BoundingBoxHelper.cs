using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets
{
	using Vector3 = Microsoft.Xna.Framework.Vector3;

	/// <summary>
	/// Help calculating bounding boxes
	/// </summary>
	static class BoundingBoxHelper
	{
		/// <summary>
		/// Add a new vertex inside the already created bounding box
		/// </summary>
		/// <param name="boundingBox">The bounding box to extend</param>
		/// <param name="pos">The vertex to add</param>
		public static void addVertex(ref BoundingBox boundingBox, Vector3 pos)
		{
			// A box with Min and Max both at the origin is treated as empty, so the first vertex
			// seeds both corners instead of being merged with the origin.
			if (boundingBox.Min == Vector3.Zero &&
				boundingBox.Max == Vector3.Zero)
			{
				// Seeding from the first vertex keeps a model far from the origin from getting a
				// box stretched back to (0,0,0).
				boundingBox.Min = boundingBox.Max = pos;
				return;
			}
			// Each axis is widened independently, so one vertex can move Min on one axis and Max
			// on another.
			if (boundingBox.Min.X > pos.X)
				boundingBox.Min.X = pos.X;
			if (boundingBox.Min.Y > pos.Y)
				boundingBox.Min.Y = pos.Y;
			if (boundingBox.Min.Z > pos.Z)
				boundingBox.Min.Z = pos.Z;
			if (boundingBox.Max.X < pos.X)
				boundingBox.Max.X = pos.X;
			if (boundingBox.Max.Y < pos.Y)
				boundingBox.Max.Y = pos.Y;
			if (boundingBox.Max.Z < pos.Z)
				boundingBox.Max.Z = pos.Z;
		}

		/// <summary>
		/// Adds a new transformed vertex to a bounding box
		/// </summary>
		/// <param name="bb">The bounding box to expand</param>
		/// <param name="transf">The transformation to apply to the vertex</param>
		/// <param name="vect">The vertex to add (not modified)</param>
		public static void addTransformedVertex(ref BoundingBox bb, ref Matrix transf, Vector3 vect)
		{
			// The vertex is transformed before merging, so the box grows in the target space and
			// not in the source space.
			Vector3 v = Vector3.Transform(vect, transf);
			addVertex(ref bb, v);
		}

		/// <summary>
		/// Expands a bounding box using a transformed bounding box
		/// </summary>
		/// <param name="outBB">The bounding box to extend</param>
		/// <param name="transf">The transformation to apply to the vertexes of the inner bounding box</param>
		/// <param name="inBB">The bounding box to add</param>
		public static void addTransformedBoundingBox(ref BoundingBox outBB, ref Matrix transf, BoundingBox inBB)
		{
			// All eight corners are transformed, because a rotation can carry any corner to the
			// new extreme; transforming only Min and Max would give a box that is too small.
			addTransformedVertex(ref outBB, ref transf, new Vector3(inBB.Min.X, inBB.Min.Y, inBB.Min.Z));
			addTransformedVertex(ref outBB, ref transf, new Vector3(inBB.Min.X, inBB.Min.Y, inBB.Max.Z));
			addTransformedVertex(ref outBB, ref transf, new Vector3(inBB.Min.X, inBB.Max.Y, inBB.Min.Z));
			addTransformedVertex(ref outBB, ref transf, new Vector3(inBB.Min.X, inBB.Max.Y, inBB.Max.Z));
			addTransformedVertex(ref outBB, ref transf, new Vector3(inBB.Max.X, inBB.Min.Y, inBB.Min.Z));
			addTransformedVertex(ref outBB, ref transf, new Vector3(inBB.Max.X, inBB.Min.Y, inBB.Max.Z));
			addTransformedVertex(ref outBB, ref transf, new Vector3(inBB.Max.X, inBB.Max.Y, inBB.Min.Z));
			addTransformedVertex(ref outBB, ref transf, new Vector3(inBB.Max.X, inBB.Max.Y, inBB.Max.Z));

		}
	}
}
