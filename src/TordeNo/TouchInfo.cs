/*
 * Holds the tracking state of one touch point: its id, times and positions, a user integer and a
 * type.
 */
using Microsoft.Xna.Framework;

namespace TordeNo
{
	class TouchInfo
	{
		public int id;
		public int lastTimeTracked;
		public Vector2 initialPosition;
		public int initialTime;
		public Vector2 basePosition;
		public Vector2 currentPosition;
		public int iUserData;
		public TouchType touchType;
	}
}
