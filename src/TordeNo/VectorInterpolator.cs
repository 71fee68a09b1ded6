/*
 * Eases a 2D point toward a target at constant velocity over a given time. Each call to calculate
 * either takes a new target or advances by the frame's elapsed seconds, and the point snaps
 * exactly onto the target when the time runs out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;

namespace TordeNo
{
	class VectorInterpolator
	{
	public Vector2 currentPos;
	public Vector2 targetPos;
	public float timeToArrive;
	public Vector2 currentDelta;
	public Vector2 lastTargetSet;
	
	public VectorInterpolator (Vector2 initialPos)
	{
		currentPos = initialPos;
		targetPos = currentPos;
		lastTargetSet = currentPos;
		// currentPos starts at zero while lastTargetSet is initialPos. A first call that targets
		// initialPos takes the advance branch with timeToArrive 0, so it snaps straight to
		// initialPos.
		currentPos = Vector2.Zero;
		timeToArrive = 0;
	}
	
	public Vector2 calculate(Vector2 target, float easeTime)
	{
		if (target != lastTargetSet)
		{
			lastTargetSet = target;
			targetPos = target;
			float LengthSquared = (target - currentPos).LengthSquared();
			// A target within 0.01 units, or an ease time under 0.01 s, is reached immediately.
			if (LengthSquared < 0.0001f || easeTime < 0.01f)
			{
				timeToArrive = 0;
				currentPos = targetPos;
				return currentPos;
			}
			timeToArrive = easeTime;
			// Constant velocity: moving from (0,0) to (10,0) over 2 s gives (5,0) per second. This
			// call returns the old position; movement starts on the next call.
			currentDelta = (targetPos-currentPos) / timeToArrive;
					
			return currentPos;
		}
		else
		{
			if (currentPos != targetPos)
			{
				currentPos += currentDelta*g.tordeNoTime.secondsThisFrame;				
				timeToArrive -= g.tordeNoTime.secondsThisFrame;
				if (timeToArrive <= 0)
				{
					timeToArrive = 0;
					currentPos = targetPos;
				}
			}
			
			return currentPos;
		}
	}
	}//class VectorInterpolator
}
