/*
 * Resolves per-frame contacts on the ground plane. Objects are tested with axis-aligned rectangles
 * built from their radius in X and Z, and pickable items are collected by the player. Enemies are
 * tested by 2D distance and height difference from the global player, and either die or kill the
 * player.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace TordeNo
{
	static class Collisions
	{
	/// <summary>
	/// Separating-edge test: it reports no overlap only when one rectangle lies strictly beyond an
	/// edge of the other, so rectangles whose edges just touch count as colliding.
	/// </summary>
	public static bool rectangleCollision(RectangleF r1, RectangleF r2)
	{
		if (r1.x1 > r2.x2)
			return false;
			
		if (r1.y1 > r2.y2)
			return false;
		
		if (r1.x2 < r2.x1)
			return false;
		
		if (r1.y2 < r2.y1)
			return false;
		
		return true;
	}
	
	public static bool checkObjectCollisions(IngameLiveThing thing)
	{
		int i;
		bool thereIsCollision = false;
		float x,y;
		
		RectangleF thingRect = thing.getGamePosition();
		Vector3 thingPos = thing.position.getVector3();
		
		
		for (i = 0; i < g.level.objectList.Count(); i++)
 		{
			GameObject obj = g.level.objectList[i];
			// A null entry ends the scan, so later objects in the list are not tested.
			if (obj == null)
				break;
			if (! obj.visible || obj.radii < 0)
				continue;
			Vector3 objPos = obj.position.getVector3();
			x = objPos.X - thingPos.X;
			// Cheap rejection of objects more than 3 units away on X or Z before the rectangle is
			// built.
			if (x > 3|| x < -3)
					continue;
			y = objPos.Z - thingPos.Z;
			if (y > 3|| y < -3)
					continue;
			
			// Square of side 2*radii centred on the object; world Z maps to the rectangle's Y.
			RectangleF objRect = new RectangleF();
			objRect.X = objPos.X - obj.radii;
			objRect.Y = objPos.Z - obj.radii;
			objRect.Width = obj.radii*2;
			objRect.Height = obj.radii*2;
			
			if (rectangleCollision(thingRect, objRect))
			{
				thereIsCollision = true;
				// Only a Player picks things up, and the object is hidden only when pick returns
				// true; any other overlap just sets the result.
				if (obj is IPickable)
				if (thing is Player)
				if ((obj as IPickable).pick(thing))
					obj.visible = false;
			}
							
		}
		
		return thereIsCollision;
	}
	
	public static void checkEnemyCollisions(IngameLiveThing thing)
	{
		// Enemies within 0.75 units on the plane and within 1 unit of height count as touching.
		float DISTANCE_LIMIT = 0.75f;
		if (thing.hp <= 0)
			return;
		// Positions come from g.player; the thing parameter is used only for the hp check above.
		Vector2 playerPos = g.player.position.getVector2();
		float playerHeight = g.player.position.Y;
		foreach(GenericEnemy enemy in g.level.enemyList)
		{
			// A null entry stops the whole check, not just this enemy.
			if (enemy == null)
				return;
			Vector2 thisEnemyPos = enemy.position.getVector2();
			float thisEnemyHeight = enemy.position.Y;
			if (Math.Abs(playerHeight-thisEnemyHeight) > 1.0f)
				continue;
			float distance = Vector2.Distance(playerPos, thisEnemyPos);
			if (distance > DISTANCE_LIMIT)
				continue;
			if (enemy.canBeEaten())
			{
				enemy.sendMessage(GameMessage.EnemyDie);
			}
			else
			if (enemy.canKillPlayer())
				g.player.die();
		}
		
	}
	}
}
