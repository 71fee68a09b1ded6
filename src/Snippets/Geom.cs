using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Vector3 = Microsoft.Xna.Framework.Vector3;

namespace Snippets
{
	public class Geom
	{
		/// <summary>
		/// Returns the distance from point to the spot where the ray crosses a plane facing back
		/// along the ray, or null if the ray misses that plane.
		/// </summary>
		public static float? pointRayDistance(Vector3 point, Ray ray)
		{
			// a plane with the same normal as distance vector between camera and point, 
			// and passing trough the point gives us the distance of the point from viewer
			Vector3 n = ray.Direction;
			n.Normalize();
			// F == (ks * n + kt * ray.Direction) 
			// F == dP + dt * ray.Direction

			Plane pl = new Plane(-n, Vector3.Dot(n, point));

			float? distAlongRay = ray.Intersects(pl);

			if (!distAlongRay.HasValue)
				return null;

			// distAlongRay is measured in lengths of ray.Direction, so it scales that vector, not n.
			Vector3 intersectionPoint = ray.Position + ray.Direction * ((float)distAlongRay);

			Vector3 diff = point - intersectionPoint;

			return diff.Length();
		}

		/// <summary>
		/// Intersects the line puntRecta + lambda*vectorRecta with the plane through the three
		/// points; lambda is -1 when the result is null.
		/// </summary>
		public static Vector3? linePlaneCollision(Vector3 puntPla0, Vector3 puntPla1, Vector3 puntPla2, Vector3 puntRecta, Vector3 vectorRecta, out float lambda)
		{
			lambda = -1;
			Vector3 aux = puntPla1 - puntPla0;
			Vector3 aux2 = puntPla2 - puntPla0;

			// VecNormal => n = (PPla1 - PPla0) x (PPla2 - PPla0)
			Vector3 VecNormal = Vector3.Cross(aux, aux2);

			// En el cas que d'errada valdira aquesta expressió
			// => n . (XBala - PPla0 ) = 0
			// Sent n = VecNormal, XBala = puntRecta, PPla0 = puntPla2

			// comprovem si la recta es paral.lela als vectors
			float denominator = Vector3.Dot(VecNormal, vectorRecta);
			// A zero dot product means the line runs parallel to the plane, or the three points
			// are collinear.
			if (denominator == 0)
				return null;

			// Amb la recta
			// PuntDeInters = Origen + lambda*vecRecta
			// => n . (XBala - PPla0 ) = 0
			// => n . (Origen + lambda*vecRecta - puntPla2) = 0
			// => n . (Origen - puntPla2) + n . (lambda*vecRecta) = 0
			// => n . (lambda*vecRecta) = -n . (Origen - puntPla2)
			// => lambda*( n . vecRecta) = -n . (Origen - puntPla2)
			// => lambda*denominator = -numerator
			float numerator = Vector3.Dot(VecNormal, (puntPla2 - puntRecta));
			lambda = numerator / denominator;

			return (puntRecta + lambda * vectorRecta);
		}

		/// <summary>
		/// Barycentric test; coefU weights pt2-pt1 and coefV weights pt3-pt1.
		/// </summary>
		public static bool isPointInsideTriangle(Vector3 point, Vector3 pt1, Vector3 pt2, Vector3 pt3, out float coefU, out float coefV)
		{
			coefU = 0;
			coefV = 0;

			Vector3 v0 = pt3 - pt1;
			Vector3 v1 = pt2 - pt1;
			Vector3 v2 = point - pt1;

			float dot00 = Vector3.Dot(v0, v0);
			float dot01 = Vector3.Dot(v0, v1);
			float dot02 = Vector3.Dot(v0, v2);
			float dot11 = Vector3.Dot(v1, v1);
			float dot12 = Vector3.Dot(v1, v2);

			// Compute barycentric coordinates
			float invDenom = 1 / (dot00 * dot11 - dot01 * dot01);
			coefV = (dot11 * dot02 - dot01 * dot12) * invDenom;
			coefU = (dot00 * dot12 - dot01 * dot02) * invDenom;

			// Check if point is in triangle
			return (coefU >= 0) && (coefV >= 0) && (coefU + coefV < 1);
		}
	}
}
