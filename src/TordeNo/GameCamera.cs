/*
 * Computes the in-game view by following the player from an offset supplied by the nearest static
 * camera. The offset eases toward the new camera's delta when the nearest camera changes. Zoom
 * mode instead drifts the eye toward a point beside the player and shrinks the offset. update sets
 * position and target, and getMatrix adds the offset to the eye.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;

namespace TordeNo
{
	class GameCamera
	{
	
	public Vector3 currentPos, currentDelta, currentTarget, lastDelta;
	private StaticCamera currentStaticCamera;
	private bool zoomInMode;
	private Vector3 targetPos;
		
	public void init()
	{
		initTargets();
		zoomInMode = false;
	}
	
	public bool isZooming()
	{
		return zoomInMode;
	}
	
	/// <summary>
	/// The target sits 2 units above the player and 2 units out on both X and Z, with signs chosen
	/// by facing direction; any other direction uses a (1,1,1) offset.
	/// </summary>
	public void startZoomIn()
	{
		zoomInMode = true;
		targetPos = g.player.position.getVector3();
		switch(g.player.direction)
		{
		case Direction4Ways.Up:
			targetPos += new Vector3(2, 2, -2);
			break;
		case Direction4Ways.Down:
			targetPos += new Vector3(-2, 2, 2);
			break;
		case Direction4Ways.Right:
			targetPos += new Vector3(2, 2, 2);
			break;
		case Direction4Ways.Left:
			targetPos += new Vector3(-2, 2, -2);
			break;
		default:
			targetPos += new Vector3(1, 1, 1);
			break;
		}
	}
	
	private void initTargets()
	{
		currentStaticCamera = null;
	}
	
	/// <summary>
	/// The first camera is taken, then only strictly closer ones replace it, so ties keep the
	/// earlier camera; an empty list returns null.
	/// </summary>
	private StaticCamera getNearestStaticCamera()
	{
		float distance, nearestDistance = -1;
		StaticCamera ret = null;
		
		foreach(StaticCamera cam in g.level.cameraList)
		{
			distance = cam.getGameDistanceTo(g.player.position.getVector2());
			if (ret == null || distance < nearestDistance)
			{
				nearestDistance = distance;
				ret = cam;
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Hysteresis: the camera switches only if the candidate is more than 1.5 units closer. With
	/// the current camera at 4, a candidate at 2.4 wins (3.9 &lt; 4), but one at 2.6 does not
	/// (4.1).
	/// </summary>
	private void changeCameraIfNeeded ()
	{
		float NEW_IS_BETTER_RADIUS = 1.5f;
		 
		StaticCamera candidate = getNearestStaticCamera();
		if (candidate == currentStaticCamera)
			return;
		
		float candidateD = candidate.getGameDistanceTo(g.player.position.getVector2());
		float currentD = currentStaticCamera.getGameDistanceTo(g.player.position.getVector2());
		
		if (candidateD + NEW_IS_BETTER_RADIUS < currentD)
			currentStaticCamera = candidate;
	}
	
	/// <summary>
	/// Moves currentDelta toward the static camera's delta, speeding up by 0.33 units/s² from the
	/// last step's length. The step is capped at 1/8 of the remaining gap, but never below 0.01
	/// unless the gap itself is smaller. For example, with a gap of 1, a last step of 0.05 and a
	/// 0.016 s frame: 0.05 + 0.00528 = 0.05528, which is under the 0.125 cap, so it moves 0.05528.
	/// </summary>
	private void calculateNewDelta()
	{
		if (currentStaticCamera == null)
			return;
		
		Vector3 targetDelta = currentStaticCamera.getCameraDelta();
		float remainingDistance = Vector3.Distance(targetDelta, currentDelta);
		// Within 0.00001 the delta snaps to the target and Normalize is not called on a near-zero
		// direction.
		if (remainingDistance < 0.00001f)
		{
			lastDelta = currentDelta;
			currentDelta = targetDelta;
			return;
		}
		Vector3 unitDir = targetDelta - currentDelta;
		unitDir.Normalize();
		
		float lastSpeed = Vector3.Distance(lastDelta, currentDelta);
		const float ACCELERATION = 0.33f;
		float speed = lastSpeed + g.tordeNoTime.secondsThisFrame * ACCELERATION;
		
		if (speed > remainingDistance/8f)
		{
			speed = remainingDistance/8f;
			if (speed < 0.01f) // SlowSpeed
			{
				speed = 0.01f;
				if (speed > remainingDistance)
					speed = remainingDistance;
			}
		}
		
		
		
		lastDelta = currentDelta;
		currentDelta += speed * unitDir;
		
	}
	
	private void calculaPos()
	{
		if (currentStaticCamera == null)
			currentStaticCamera = getNearestStaticCamera();
		
		// Each call moves 1% of the way toward targetPos and shrinks the offset by 1%, so the rate
		// depends on how often update runs, not on frame time.
		if (zoomInMode)
		{
			currentPos += (targetPos - currentPos) * 0.01f;
			currentDelta *= 0.99f;
		}
		else
		{
			changeCameraIfNeeded();
			currentPos = g.player.position.getVector3();
			calculateNewDelta();
		}
	}
	
	private void calculaTarget()
	{
		currentTarget = g.player.position.getVector3() + new Vector3(0, 0.5f, 0);
	}
	
	
	
	//Update
	public void update ()
	{
		calculaPos();
		calculaTarget();
		
		
	}
	
	public Matrix getMatrix()
	{
		return Matrix.CreateLookAt(currentPos + currentDelta, currentTarget, Vector3.Up);
	}
	
	} //GameCamera
}
