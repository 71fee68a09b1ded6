/*
 * Defines shared enemy behaviour. GenericEnemy gives every enemy a sequential id and a walk path
 * read from level data. Its update saves the last position, runs the subclass step unless the game
 * is frozen, then damps sideways drift. FSMTypeEnemy adds a mode state machine where each mode
 * carries a countdown in currentModeTimeLeft and subclasses restore a default mode through
 * resetMode. Its movement helpers read the level grid and Navigation paths to pick the next cell
 * for position.setNewTarget, while the remaining methods derive kill, eat, alpha and colour rules
 * from the mode and the power-up state.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Snippets;
using System.Xml.Serialization;
using System.Diagnostics;

namespace TordeNo
{
	/// <summary>
	/// XmlInclude lists the derived types so XmlSerializer can write and read them through a
	/// GenericEnemy reference; anim is excluded from serialization.
	/// </summary>
	[DebuggerDisplay( "pos={position}" )]
	[XmlInclude( typeof( DragonEnemy ) )]
	[XmlInclude( typeof( IngameLiveThing ) )]
	[XmlInclude( typeof( ZombieEnemy ) )]
	[XmlInclude( typeof( WerewolfEnemy ) )]
	[XmlInclude( typeof( OrcEnemy ) )]
	[XmlInclude( typeof( GhostEnemy ) )]
	[XmlInclude( typeof( FSMTypeEnemy ) )]
	public abstract class GenericEnemy : IngameLiveThing
	{
		public GameObjectEnum type;
		public float deadRotation;
		public float deadScale;

		public List<Vector2> walkPath;
		public int walkPathIndex;

		[XmlIgnore]
		public DorrarenAnimationPlayer anim;

		public int enemyID;
		/// <summary>
		/// Shared counter: each construction, including one made by XmlSerializer through the
		/// parameterless constructor, takes the next id.
		/// </summary>
		public static int nextEnemyID = 0;
		// ------------------------------------------------------------------------------------------------ //
		public GenericEnemy()
		{
			enemyID = nextEnemyID++;
		}
		// ------------------------------------------------------------------------------------------------ //
		public void setHeight( float val )
		{
			position.Y = val;
		}
		// ------------------------------------------------------------------------------------------------ //
		public virtual string getIngameDebugString()
		{
			return null;
		}
		// ------------------------------------------------------------------------------------------------ //
		public void genericLoadWalkPath( KMLTree tree )
		{
			walkPathIndex = 0;
			walkPath = new List<Vector2>();
			int count = 0;
			while( true )
			{
				// Reads WalkPos0, WalkPos1 and so on until a key is missing, so a gap in the
				// numbering ends the path. Entries that parse to Vector2.Zero are skipped but
				// still advance the counter.
				string pos = tree.getString( "WalkPos" + count, null );
				if( pos == null )
				{
					break;
				}
				Vector2 v = Level.stringToVector2( pos );
				if( v != Vector2.Zero )
				{
					walkPath.Add( v );
				}
				count++;
			}
		}
		// ------------------------------------------------------------------------------------------------ //
		public void genericPreUpdate( TordeNoTime kgt )
		{
			lastPosition = position;
		}
		// ------------------------------------------------------------------------------------------------ //
		public void genericPostUpdate( TordeNoTime kgt )
		{
			fixErrorOffset();
		}
		// ------------------------------------------------------------------------------------------------ //
		public abstract void initialize();
		protected abstract void update2( TordeNoTime kgt );
		public abstract void render();
		public void update( TordeNoTime kgt )
		{
			bool freezeMode = false;
			if( GTools.freezeMode() )
			{
				freezeMode = true;
			}
			// Order matters: lastPosition is captured before any movement, and fixErrorOffset runs
			// after it. In freeze mode only update2 is skipped, so offsets keep decaying while the
			// enemy stands still.
			genericPreUpdate( kgt );
			if( !freezeMode )
			{
				update2( kgt );
			}
			genericPostUpdate( kgt );
		}
		// ------------------------------------------------------------------------------------------------ //
		public bool sendMessage( GameMessage msg )
		{
			// some messages are handle by the generic language
			/*
			 * some other stuff is handled by the custom language, until this point, I'm not still sure which goes where...
			 */
			if( customMessageReceiver( msg ) )
			{
				return true; // message is no longer needed
			}
			return false;
		}
		// ------------------------------------------------------------------------------------------------ //
		public abstract bool canKillPlayer();
		// ------------------------------------------------------------------------------------------------ //
		public abstract bool canBeEaten();
		// ------------------------------------------------------------------------------------------------ //
		public abstract bool customMessageReceiver( GameMessage msg );
		// ------------------------------------------------------------------------------------------------ //
		protected void drawEnemyInfo()
		{
		}
	}
	// ------------------------------------------------------------------------------------------------ //
	// ------------------------------------------------------------------------------------------------ //
	// ------------------------------------------------------------------------------------------------ //
	// ------------------------------------------------------------------------------------------------ //
	// ------------------------------------------------------------------------------------------------ //
	// ------------------------------------------------------------------------------------------------ //
	// ------------------------------------------------------------------------------------------------ //
	// ------------------------------------------------------------------------------------------------ //
	// ------------------------------------------------------------------------------------------------ //
	// ------------------------------------------------------------------------------------------------ //
	// ------------------------------------------------------------------------------------------------ //
	// ------------------------------------------------------------------------------------------------ //
	public abstract class FSMTypeEnemy : GenericEnemy
	{
		/// <summary>
		/// Current FSM state; the set*Mode methods change it together with currentModeTimeLeft.
		/// </summary>
		public EnemyFSMMode enemyMode;
		/// <summary>
		/// Countdown for the current mode; genericGetAlpha reads it as a 2-unit fade in DeadMode
		/// and RespawnMode.
		/// </summary>
		public float currentModeTimeLeft;
		/// <summary>
		/// One-letter trace of the last movement choice: C for chase, S for scatter, R for random,
		/// P for panic.
		/// </summary>
		public string lastDecision;
		public float randomSpeed;
		// ------------------------------------------------------------------------------------------------ //
		protected abstract void resetMode();
		// ------------------------------------------------------------------------------------------------ //
		// 4 ways function
		// ------------------------------------------------------------------------------------------------ //
		/*
		 * This function fetches all the available directions that this
		 * entity can take, and returns it as a byte vector
		 */
		protected List<Direction4Ways> getAvailableDirections()
		{
			List<Direction4Ways> availableDirections = new List<Direction4Ways>();

			// position.cellZ is matched against Cell.y, so the grid's second axis is z.
			int myCellX = position.cellX;
			int myCellZ = position.cellZ;

			Cell me = g.level.getCellAt( myCellX, myCellZ );
			if( me == null )
			{
				return availableDirections;// empty..
			}

			if( me.connections == null )
			{
				return availableDirections;
			}
			// Only connected cells exactly one step away along a single axis produce a direction.
			// Cells marked NoEnemyAllowed, or holding a blocker that blocks this enemy, are
			// skipped.
			foreach( Cell c in me.connections )
			{
				if( ( c.flags & CellFlags.NoEnemyAllowed ) != 0 )
				{
					continue;
				}
				int dx = c.x - myCellX;
				int dy = c.y - myCellZ;
				IBlocker blocker = g.level.getBlockingObjectAt( myCellX + dx, myCellZ + dy );
				if( blocker != null && blocker.canBlock( this ) )
				{
					continue;
				}
				if( dx == 0 && dy == -1 )
				{
					availableDirections.Add( Direction4Ways.Up );
				}
				if( dx == 0 && dy == 1 )
				{
					availableDirections.Add( Direction4Ways.Down );
				}
				if( dx == -1 && dy == 0 )
				{
					availableDirections.Add( Direction4Ways.Left );
				}
				if( dx == 1 && dy == 0 )
				{
					availableDirections.Add( Direction4Ways.Right );
				}
			}
			return availableDirections;
		}
		// ------------------------------------------------------------------------------------------------ //
		/// <summary>
		/// Return a random direction to continue walking in, among the available ones.
		/// Turning around is avoided unless it is the only way out.
		/// </summary>
		protected Direction4Ways decideNewRandomDirection()
		{
			Direction4Ways inv = GTools.getInverseDirection( direction );
			List<Direction4Ways> availableDirections = getAvailableDirections();
			// With no options the current heading is kept, and a single option is taken even if it
			// reverses. With two or more, the reverse is dropped before the random pick. Example:
			// heading Up with Up, Left and Down open, Down is removed and the pick is between Up
			// and Left.
			if( availableDirections.Count() == 0 )
			{
				return direction; // no other direction available
			}
			else if( availableDirections.Count() == 1 )
			{
				// a single way out, just choose regardless
				return availableDirections[0];
			}
			availableDirections.Remove( inv );
			// select an available direction to walk
			int dirIndex = cpp.randBetween( 0, availableDirections.Count() );
			return availableDirections[dirIndex];
		}
		// ------------------------------------------------------------------------------------------------ //
		//
		// ------------------------------------------------------------------------------------------------ //
		// the following functions are for the AI to decide where to go
		// ------------------------------------------------------------------------------------------------ //

		// this function counts how many times the path changes from a straight line into a different direction
		private int countPathDirectionChanges( List<Cell> path )
		{
			int result = 0;
			if( path.Count() < 2 )
			{
				return 0;
			}
			// The first step's direction seeds last, so the first comparison (i = 1) never counts;
			// only later turns do. Example: (0,0),(1,0),(2,0),(2,1) steps Right, Right, Down and
			// gives 1.
			Direction4Ways last = GTools.vectorToDirection( new Vector2( path[1].x, path[1].y ) - new Vector2( path[0].x, path[0].y ) );
			for( int i = 1; i < path.Count(); i++ )
			{
				Direction4Ways newOne = GTools.vectorToDirection( new Vector2( path[i].x, path[i].y ) - new Vector2( path[i - 1].x, path[i - 1].y ) );
				if( newOne != last )
				{
					result++;
				}
				last = newOne;
			}
			return result;
		}
		// ------------------------------------------------------------------------------------------------ //
		protected FollowPathResult processChasePlayer( int maxDirectionChanges = -1 )
		{
			// ree-call everytime
			int tx = g.player.position.cellX;
			int ty = g.player.position.cellZ;
			List<Cell> lcells;
			// When followPathTo returns OK it has already set heading and target, before the
			// direction-change limit below is checked.
			FollowPathResult fpr = followPathTo( tx, ty, out lcells, false );
			if( fpr == FollowPathResult.NoPath )
			{
				resetMode();
				return fpr;
			}
			// The limit applies only when positive. A path with more turns than allowed abandons
			// the chase through resetMode, yet the call still reports OK.
			if( maxDirectionChanges > 0 )
			{
				int dirChanges = countPathDirectionChanges( lcells );
				if( dirChanges > maxDirectionChanges )
				{
					resetMode();
					return FollowPathResult.OK;
				}
			}
			// The path begins by reversing, which followPathTo refused, so this step is taken by
			// processRandomMode instead.
			if( fpr == FollowPathResult.TurnAround )
			{
				processRandomMode();
				return fpr;
			}
			lastDecision = "C";
			return FollowPathResult.OK;
		}
		// ------------------------------------------------------------------------------------------------ //
		protected bool processScatterMode( int scatterX, int scatterZ )
		{
			int tx = scatterX;
			int ty = scatterZ;
			// -1 in either coordinate means there is no scatter target. Any result other than OK,
			// including ReachedDestination and TurnAround, returns false, so the caller must pick
			// another action.
			if( tx == -1 || ty == -1 )
			{
				return false;
			}
			List<Cell> lcells;
			FollowPathResult fpr = followPathTo( tx, ty, out lcells, false );
			if( fpr != FollowPathResult.OK )
			{
				return false;
			}
			lastDecision = "S";
			return true;
		}
		// ------------------------------------------------------------------------------------------------ //
		protected FollowPathResult followPathTo( int tgtX, int tgtY, out List<Cell> path, bool allowTurnAround = false )
		{
			// The current heading is passed to Navigation.findPath, or None when turning around is
			// allowed. The out path is the same list that followPath reads.
			Direction4Ways dir4 = position.direction;
			if( allowTurnAround )
			{
				dir4 = Direction4Ways.None;
			}
			List<Cell> lcells = Navigation.findPath( position.cellX, position.cellZ, tgtX, tgtY, dir4 );
			path = lcells;
			return followPath( ref lcells, allowTurnAround );
		}
		// ------------------------------------------------------------------------------------------------ //
		protected FollowPathResult followPath( ref List<Cell> list, bool allowTurnAround = false )
		{
			if( list == null )
			{
				return FollowPathResult.NoPath;
			}

			if( list.Count() == 0 )
			{
				return FollowPathResult.ReachedDestination;
			}

			Direction4Ways dir;

			// list[0] is taken to be the enemy's own cell, so list[1] is the next step. Example:
			// at (3,5) with list[1] = (3,4), the same column and 5 > 4 give Up.
			int idx = 1;

			if( position.cellX == list[idx].x )
			{
				if( position.cellZ < list[idx].y )
				{
					dir = Direction4Ways.Down;
				}
				else
				{
					dir = Direction4Ways.Up;
				}
			}
			else
			{
				if( position.cellX < list[idx].x )
				{
					dir = Direction4Ways.Right;
				}
				else
				{
					dir = Direction4Ways.Left;
				}
			}
			// A reversing first step returns TurnAround with heading and target unchanged;
			// otherwise both are set toward that cell.
			if( allowTurnAround == false )
			{
				// turn around?
				if( dir == GTools.getInverseDirection( direction ) )
				{
					return FollowPathResult.TurnAround;
				}
			}
			setDirection( dir );
			position.setNewTarget( list[idx].x, list[idx].y );
			return FollowPathResult.OK;
		}
		protected bool advancingMode()
		{
			// False in the egg-laying, dead, dying and respawn modes; every other mode counts as
			// advancing.
			if( enemyMode == EnemyFSMMode.LayEggModeDown )
			{
				return false;
			}
			if( enemyMode == EnemyFSMMode.LayEggModeUp )
			{
				return false;
			}
			if( enemyMode == EnemyFSMMode.DeadMode )
			{
				return false;
			}
			if( enemyMode == EnemyFSMMode.DyingMode )
			{
				return false;
			}
			if( enemyMode == EnemyFSMMode.RespawnMode )
			{
				return false;
			}
			return true;
		}
		// ------------------------------------------------------------------------------------------------ //
		//
		// ------------------------------------------------------------------------------------------------ //
		// changing modes
		// ------------------------------------------------------------------------------------------------ //
		protected void setScatterMode()
		{
			enemyMode = EnemyFSMMode.ScatterMode;
			// Random span of 5 to 10; setRandomMode uses the same range and setChaseMode uses 12
			// to 20.
			currentModeTimeLeft = cpp.fRandBetween( 5, 10 );
		}
		protected void setRandomMode()
		{
			enemyMode = EnemyFSMMode.RandomMode;
			currentModeTimeLeft = cpp.fRandBetween( 5, 10 );
		}
		protected void setChaseMode()
		{
			enemyMode = EnemyFSMMode.ChaseMode;
			currentModeTimeLeft = cpp.fRandBetween( 12, 20 );
		}
		protected void setRespawnMode( float time )
		{
			enemyMode = EnemyFSMMode.RespawnMode;
			currentModeTimeLeft = time;
		}
		// special modes - infinite time
		protected void setSightChaseMode()
		{
			enemyMode = EnemyFSMMode.SightChaseMode;
			// 9999999 is an open-ended timer, so in practice the countdown never ends this mode.
			currentModeTimeLeft = 9999999f;
		}
		protected void setLayEggModeDown()
		{
			enemyMode = EnemyFSMMode.LayEggModeDown;
			// Each egg-laying phase lasts 1.0, and advancingMode reports both phases as
			// non-advancing.
			currentModeTimeLeft = 1.0f;
		}
		protected void setLayEggModeUp()
		{
			enemyMode = EnemyFSMMode.LayEggModeUp;
			currentModeTimeLeft = 1.0f;
		}
		protected void setFollowPathMode()
		{
			enemyMode = EnemyFSMMode.FollowPathMode;
			currentModeTimeLeft = 9999999f;
		}
		protected void setPanicMode()
		{
			if( enemyMode == EnemyFSMMode.DyingMode )
			{
				return;// die a peaceful death
			}
			if( enemyMode == EnemyFSMMode.DeadMode )
			{
				return;// no one cares
			}
			if( enemyMode == EnemyFSMMode.RespawnMode )
			{
				return; // dont care
			}
			// Panic lasts 20; panicTurnAround then reverses the heading unless that would point at
			// the player.
			enemyMode = EnemyFSMMode.PanicMode;
			currentModeTimeLeft = 20;
			panicTurnAround();
		}
		// ------------------------------------------------------------------------------------------------ //
		protected float getModulatedPanicColor()
		{
			float diffuseMul;
			float changingTime = g.partida.powerUpTimeLeft;
			// |0.5·sin(4t)| pulses between 0 and 0.5 as the power-up time t runs down. In the last
			// 4 units, t·1000 mod 300 below 150 forces 1.0 as a blink. Example: t = 3.1 gives 100,
			// so 1.0; t = 3.2 gives 200, so the sine value stays.
			diffuseMul = (float)Math.Abs( 0.5 * Math.Sin( changingTime * 4 ) );
			if( changingTime < 4 && (int)( changingTime * 1000 ) % 300 < 150 )
			{
				diffuseMul = 1.0f;
			}
			return diffuseMul;
		}
		// ------------------------------------------------------------------------------------------------ //
		protected Vector3 genericGetDiffusePanicColor()
		{
			float diffuseMul = getModulatedPanicColor();
			// Freeze tints cyan (0,1,1) and turns white only on blink frames. Other power-ups keep
			// red at 1 and scale green and blue by the pulse, giving red to pink with white on
			// blinks.
			if( g.partida.powerUpType == GameObjectEnum.Freeze )
			{
				if( diffuseMul < 1.0f )
				{
					return new Vector3( 0.0f, 1, 1 );
				}
				else
				{
					return new Vector3( 1, 1, 1 );
				}
			}
			else
			{
				return new Vector3( 1, diffuseMul, diffuseMul );
			}
		}
		protected void handlePanicMode()
		{
			// Called every update: it enters panic while a power-up timer runs and leaves through
			// resetMode once the timer reaches zero. setPanicMode turns away dying, dead and
			// respawning enemies, so for them the call repeats with no effect.
			if( g.partida.powerUpTimeLeft > 0 )
			{
				if( enemyMode != EnemyFSMMode.PanicMode )
				{
					setPanicMode();
				}
			}
			else
			{
				if( enemyMode == EnemyFSMMode.PanicMode )
				{
					resetMode();
				}
			}
		}
		// ------------------------------------------------------------------------------------------------ //
		protected void processRandomMode()
		{
			Direction4Ways dir = decideNewRandomDirection();
			// When straight ahead is still open, a 50% chance keeps the heading, overriding the
			// random pick.
			if( getAvailableDirections().Contains( direction ) )
			{
				// it is pretty lame to have an horizontal straight line
				// when the enemy chooses new paths
				// we can just cancel this movement here
				if( cpp.chance( 50 ) )
				{
					dir = direction;
				}
			}
			setDirection( dir );
			Vector2 newDir = GTools.directionToVector( direction );
			// The target is the adjacent cell in the final heading, read back through direction
			// after setDirection.
			position.setNewTarget( position.cellX + (int)( newDir.X ), position.cellZ + (int)( newDir.Y ) );
			lastDecision = "R";
		}
		// ------------------------------------------------------------------------------------------------ //
		protected void processSpecialPanicMode()
		{
			lastDecision = "P";
			// find directions away from player
			Vector2 awayDir;
			awayDir = new Vector2();

			// Unit vector from the player to the enemy, in cells. Example: enemy (5,5) and player
			// (2,1) give (3,4)/5 = (0.6,0.8); at dist 8 the probe is (9.8,11.4), truncated to cell
			// (9,11).
			awayDir.X = position.cellX - g.player.position.cellX;
			awayDir.Y = position.cellZ - g.player.position.cellZ;
			awayDir.Normalize();
			// start from 8 tiles away
			for( int dist = 8; dist >= 2; dist-- )
			{
				Vector2 pos = new Vector2( position.cellX, position.cellZ ) + awayDir * (float)dist;
				// A candidate needs an existing cell with a floor and no wall. The first one that
				// followPathTo accepts, trying the farthest first, ends the search with the path
				// already set.
				Cell c = g.level.getCellAt( (int)pos.X, (int)pos.Y );
				// is this a valid new target?
				if( c != null && c.floorIndex != -1 && c.wallIndex == -1 )
				{
					// try to go to that cell
					List<Cell> lcells;
					FollowPathResult fpr = followPathTo( (int)pos.X, (int)pos.Y, out lcells, false );
					if( fpr == FollowPathResult.OK )
					{
						// success!
						return;
					}
				}
			}
			// no cell available - go random
			processRandomMode();
		}
		// ------------------------------------------------------------------------------------------------ //
		public float genericGetAlpha()
		{
			// Dead enemies fade out over the last 2 units: 2.0 left gives 1.0 and 1.0 left gives
			// 0.5. Respawning ones fade in by the complement, so 1.5 left gives 0.25.
			if( enemyMode == EnemyFSMMode.DeadMode )
			{
				return currentModeTimeLeft / 2.0f;
			}
			else if( enemyMode == EnemyFSMMode.RespawnMode )
			{
				return 1.0f - currentModeTimeLeft / 2.0f;
			}
			else
			{
				return 1.0f;
			}
		}
		// ------------------------------------------------------------------------------------------------ //
		// Debug only - no optimizations for local strings useful to concat
		public override string getIngameDebugString()
		{
			string str = String.Format( "{0}", enemyMode );
			// Keeps the first four letters of the mode name and the timer to one decimal. Example:
			// ChaseMode with 12.34 left gives Chas 12.3.
			str = String.Format( "{0} {1:0.0}", str.Substring( 0, 4 ), currentModeTimeLeft );
			return str;
		}
		// ------------------------------------------------------------------------------------------------ //
		public override bool canKillPlayer()
		{
			// Freeze mode, the dead, dying and respawn states, and panic all make the enemy
			// harmless; any other mode can kill.
			if( GTools.freezeMode() )
			{
				return false;
			}
			if( enemyMode == EnemyFSMMode.DeadMode )
			{
				return false;
			}
			if( enemyMode == EnemyFSMMode.DyingMode )
			{
				return false;
			}
			if( enemyMode == EnemyFSMMode.RespawnMode )
			{
				return false;
			}
			if( enemyMode == EnemyFSMMode.PanicMode )
			{
				return false;
			}
			return true;
		}
		// ------------------------------------------------------------------------------------------------ //
		public override bool canBeEaten()
		{
			// Order matters. Dead, dying and respawning enemies are never edible, and an active
			// Freeze power-up blocks eating. An active PinkCoconut makes the enemy edible in any
			// remaining mode, even chase; otherwise only panic does.
			if( enemyMode == EnemyFSMMode.RespawnMode )
			{
				return false;
			}
			if( enemyMode == EnemyFSMMode.DyingMode )
			{
				return false;
			}
			if( enemyMode == EnemyFSMMode.DeadMode )
			{
				return false;
			}
			if( g.partida.powerUpTimeLeft > 0 && g.partida.powerUpType == GameObjectEnum.Freeze )
			{
				return false;
			}
			if( g.partida.powerUpTimeLeft > 0 && g.partida.powerUpType == GameObjectEnum.PinkCoconut )
			{
				return true; // HURT MEEE!
			}
			if( enemyMode == EnemyFSMMode.PanicMode )
			{
				return true;
			}
			return false;
		}
		// ------------------------------------------------------------------------------------------------ //
		protected void panicTurnAround()
		{
			// The reverse heading is applied only when it does not point toward the player;
			// otherwise heading and target stay as they are. The new target is the adjacent cell.
			Direction4Ways reverseDir = GTools.getInverseDirection( direction );
			Direction4Ways toPlayerDir = GTools.vectorToDirection( g.player.position.getVector2() - position.getVector2() );
			if( reverseDir != toPlayerDir )
			{
				setDirection( reverseDir );
				Vector2 targetPos = GTools.directionToVector( direction );
				targetPos.X += position.cellX;
				targetPos.Y += position.cellZ;
				position.setNewTarget( (int)( targetPos.X ), (int)( targetPos.Y ) );
			}
		}
		// ------------------------------------------------------------------------------------------------ //
		protected bool playerNearby( int manhattanDistance = 5 )
		{
			// Manhattan distance in cells, compared inclusively: dx 3 and dz 2 give 5, which
			// passes the default limit of 5.
			int diff1 = Math.Abs( g.player.position.cellX - position.cellX );
			int diff2 = Math.Abs( g.player.position.cellZ - position.cellZ );
			if( diff1 + diff2 > manhattanDistance )
			{
				return false;
			}
			return true;
		}
		// ------------------------------------------------------------------------------------------------ //
		public bool isChasingPlayer()
		{
			return ( enemyMode == EnemyFSMMode.ChaseMode );
		}
	}
}
