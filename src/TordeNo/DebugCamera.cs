/*
 * Builds a look-at view for debugging. The eye sits at (5,0,0) plus offsets along the identity
 * axes, and it looks at a point half a unit above the player. update must run before getMatrix so
 * both points are current.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;

namespace TordeNo
{
	class DebugCamera
	{
	
	public Vector3 currentPos, currentTarget;
	private float upDownCamera, leftRightCamera, frontBackCamera;
	private float upDownTgt, leftRightTgt, frontBackTgt;
	
	public void init()
	{
		initTargets();
	}
	
	public void initTargets()
	{
		
	}
	
	private void calculaPos()
	{
		Vector3 dir = new Vector3(5, 0, 0);
		Matrix mtx = Matrix.Identity;
		
		currentPos = dir;
		
		currentPos += upDownCamera * mtx.Up;
		currentPos += leftRightCamera * mtx.Right;
		// Matrix.Identity.Forward is (0,0,-1), so a positive frontBackCamera moves the eye toward
		// negative Z.
		currentPos += frontBackCamera * mtx.Forward;
	
	}
	
	private void calculaTarget()
	{
		Matrix mtx = Matrix.Identity;
		
		currentTarget = g.player.position.getVector3() + new Vector3(0, 0.5f, 0);
		
		
		currentTarget += upDownTgt * mtx.Up;
		currentTarget += leftRightTgt * mtx.Right;
		currentTarget += frontBackTgt * mtx.Forward;
	}
	
	private bool moveToTarget(ref float curr, ref float tgt, float delta)
	{
		return true;
		
		
	}
	
	
	
	//Update
	public void update ()
	{
		calculaTarget();
		
		calculaPos();
		
		
	}
	
	public Matrix getMatrix()
	{
		return Matrix.CreateLookAt(currentPos, currentTarget, Vector3.Up);
	}
	
	} //DebugCamera
}
