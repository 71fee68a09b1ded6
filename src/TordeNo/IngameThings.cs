/*
 * Holds the grid position state shared by level objects and living actors. IngameThing exposes
 * heading and rotation from its Position, builds a square bounding box of side 2·radii centred on
 * it, and damps the cross-axis drift of moving actors. IngameLiveThing adds health and armor;
 * armor reduces each hit and is itself worn down by it.
 */
using System;
using Microsoft.Xna.Framework;
using Snippets;
using System.Xml.Serialization;

namespace TordeNo
{
	// no-live ingame things
	public class IngameThing
	{
		public Position position;
		public Direction4Ways initialDirection;
		public Position lastPosition;
		public Position initialPosition;
		public Position scatterPosition;
		/// <summary>
		/// Half the side of the square built by getGamePosition; 0.2 gives a 0.4 box.
		/// </summary>
		public float radii = 0.2f;
		// ------------------------------------------------------------------------------------------------ //
		public Direction4Ways direction
		{
			get { return position.direction; }
		}
		// ------------------------------------------------------------------------------------------------ //
		public float rotation
		{
			get { return position.currentRotation; }
		}
		// ------------------------------------------------------------------------------------------------ //
		public RectangleF getGamePosition()
		{
			RectangleF pos = new RectangleF();
			Vector2 vpos = position.getVector2();
			pos.X = vpos.X - radii;
			pos.Y = vpos.Y - radii;
			pos.Width = radii * 2;
			pos.Height = radii * 2;
			return pos;
		}
		// ------------------------------------------------------------------------------------------------ //
		public void setPosition( Vector3 pos )
		{

		}
		// ------------------------------------------------------------------------------------------------ //
		public void setDirection( Direction4Ways dir )
		{
			position.direction = dir;
		}
		// ------------------------------------------------------------------------------------------------ //
		protected void fixErrorOffset()
		{
			// fix error offsets (only for the up and down movements..)
			if( position.direction == Direction4Ways.Up || position.direction == Direction4Ways.Down )
			{
				position.offsetX *= 0.9f;
				if( Math.Abs( position.offsetX ) < 0.001f )
				{
					position.offsetX = 0;
				}
			}
			if( position.direction == Direction4Ways.Left || position.direction == Direction4Ways.Right )
			{
				position.offsetZ *= 0.9f;
				if( Math.Abs( position.offsetZ ) < 0.001f )
				{
					position.offsetZ = 0;
				}
			}
		}
	}

	// live ingame things
	[XmlInclude( typeof( IngameThing ) )]
	public class IngameLiveThing : IngameThing
	{
		public float hp = 100;
		public float armor;
		// ------------------------------------------------------------------------------------------------ //
		protected float getArmorDamageMultiplier()
		{
			// The multiplier runs from 1 at no armor toward 0.25 at armor 200; at armor 100 a
			// linear blend gives 0.625.
			return Snippets.Tools.lerpWithSaturation( 1, 0.25f, armor / 200.0f );
		}
		// ------------------------------------------------------------------------------------------------ //
		protected float genericReceiveDamage( float damage )
		{
			float resAdjust = getArmorDamageMultiplier();
			// Example: 40 damage with armor 100 and multiplier 0.625 removes 25 hp and 40·0.375 =
			// 15 armor. Both values are then floored at 0, and 25 is returned.
			float adjustedDamage = damage * resAdjust;
			hp -= adjustedDamage;
			armor -= damage * ( 1 - resAdjust ); // this value is inverted
			if( armor < 0 )
			{
				armor = 0;
			}
			if( hp < 0 )
			{
				hp = 0;
			}
			return adjustedDamage;
		}
		// ------------------------------------------------------------------------------------------------ //
		protected float distanceSquareTo( IngameLiveThing other )
		{
			Vector2 otherp = other.position.getVector2();
			return Vector2.DistanceSquared( position.getVector2(), otherp );
		}
	}
}
