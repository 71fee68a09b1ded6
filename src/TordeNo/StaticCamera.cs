/*
 * Describes a fixed camera anchored at a ground point. The eye is placed distanceToPlayer units
 * away by rotating with yaw and pitch, and getCameraDelta returns it as an offset from the floor
 * height at that point. calculateDefaultPosition must run before getCameraDelta, because
 * cameraPosition is assigned only there.
 */
using Microsoft.Xna.Framework;

namespace TordeNo
{
	public class StaticCamera
	{
	public Vector2 gamePosition;
	private Vector3 cameraPosition;
	
	public float pitch = -1.25f;
	public float distanceToPlayer = 18;
	
	public float yaw;
	
	public Vector3 getCameraDelta()
	{
		float H = FloorManager.getHeightAt(gamePosition);
		
		// gamePosition.Y is the world Z coordinate; the floor height under the anchor becomes
		// world Y.
		return cameraPosition - new Vector3(gamePosition.X, H, gamePosition.Y);
	}

	public float getGameDistanceTo(Vector2 pos)
	{
		return Vector2.Distance(pos, gamePosition);
	}
	
	public void calculateDefaultPosition()
	{
		cameraPosition = new Vector3(gamePosition.X, 0, gamePosition.Y);
		Matrix mtx = Matrix.CreateFromYawPitchRoll(yaw, pitch, 0);
		// Rotates the +Z vector of length distanceToPlayer; the default pitch of -1.25 radians
		// tilts it upward steeply.
		Vector3 Delta = Vector3.Transform(new Vector3(0, 0, distanceToPlayer), mtx);
		cameraPosition += Delta;
	}
	}//class StaticCamera
}
