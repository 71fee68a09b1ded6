/*
 * Turns touch-panel input into at most one four-way movement direction per call of control(). It
 * either treats a screen touch as a tap on a region, or tracks up to four fingers and reads
 * swipes. Swipe tracking keeps a fixed pool of TouchInfo slots keyed by touch id, refilled and
 * cleared on every poll using the game clock as a freshness stamp. disableTouchUntilFingersOut()
 * suspends input until the panel is empty or two seconds pass. Each poll also spawns tap particles
 * and sets the global back flag when a tap lands on the back-button square at the left edge.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Snippets;

namespace TordeNo
{
	internal static class Control
	{
		const int TrackedTouches = 4;
		/// <summary>
		/// Slot pool: a slot with id 0 is free, and any other id ties it to the live touch with
		/// that id.
		/// </summary>
		static TouchInfo[] touchInfo;
		/// <summary>
		/// Written by handleTouchWalk and returned from touchPanelControlSwipe. It is reset to None
		/// at the start of each swipe poll, so when several fingers swipe in one poll the last one
		/// processed wins.
		/// </summary>
		static Direction4Ways currentFrameDetectedDirection;
		static bool _disableTouchUntilFingersOut = false;
		/// <summary>
		/// Game-clock milliseconds at the moment input was suspended, used by control() for its
		/// two-second fallback.
		/// </summary>
		static int _disableTouchTime;
		// ------------------------------------------------------------------------------------------------ //
		static Control()
		{
			touchInfo = new TouchInfo[TrackedTouches];
			_disableTouchUntilFingersOut = false;
			for( int i = 0; i < touchInfo.Length; i++ )
			{
				touchInfo[i] = new TouchInfo();
			}
		}
		// ------------------------------------------------------------------------------------------------ //
		static TouchInfo getTrackedTouchInfo( int id )
		{
			// Linear search over the slots; null means the touch is new this poll and needs a
			// slot.
			for( int i = 0; i < touchInfo.Length; i++ )
			{
				if( touchInfo[i].id == id )
				{
					return touchInfo[i];
				}
			}
			return null;
		}
		// ------------------------------------------------------------------------------------------------ //
		static TouchInfo getFreeTouchInfo()
		{
			// If no slot is free, the one seen longest ago (smallest lastTimeTracked) is reused.
			// Slot 0 is the starting candidate, and ties keep the lowest index.
			int lasttimeout = 0;
			for( int i = 0; i < touchInfo.Length; i++ )
			{
				if( touchInfo[i].id == 0 )
				{
					return touchInfo[i];
				}
				if( touchInfo[i].lastTimeTracked < touchInfo[lasttimeout].lastTimeTracked )
				{
					lasttimeout = i;
				}
			}
			return touchInfo[lasttimeout];
		}
		// ------------------------------------------------------------------------------------------------ //
		static void decideTouchType( ref TouchInfo ti )
		{
			// Every new touch is classed as Walk, so handleTouch only ever routes to
			// handleTouchWalk.
			ti.touchType = TouchType.Walk;
		}
		// ------------------------------------------------------------------------------------------------ //
		static void handleTouchWalk( TouchInfo ti )
		{
			Direction4Ways dir = Direction4Ways.None;
			float MIN_SWIPE_AMOUNT = 100;
			// check if touch advanced one way already
			// This is a hardcoded value. I should be reseting the base when switching directions
			// or check how we got there, but this covers 75% enough. The rest is just fine tunning.
			Vector2 diff = ti.currentPosition - ti.basePosition;
			// Compares squared lengths to avoid a square root: the move must exceed 100 GUI units.
			// Example: diff (60,-90) gives 3600+8100 = 11700 > 10000, |X| < |Y| and Y < 0, so Up.
			// Equal |X| and |Y| fall to the horizontal branch.
			if( diff.LengthSquared() > MIN_SWIPE_AMOUNT * MIN_SWIPE_AMOUNT )
			{
				// finger just got advanced enough in one determined direction
				if( System.Math.Abs( diff.X ) < System.Math.Abs( diff.Y ) )
				{
					// up or down
					if( diff.Y < 0 )
					{
						dir = Direction4Ways.Up;
					}
					else
					{
						dir = Direction4Ways.Down;
					}
				}
				else
				{
					// sidesways
					if( diff.X < 0 )
					{
						dir = Direction4Ways.Left;
					}
					else
					{
						dir = Direction4Ways.Right;
					}
				}
				// Rebasing makes each further 100-unit stretch of the same finger count as a new
				// swipe, so a long drag yields repeated directions.
				ti.basePosition = ti.currentPosition;
			}
			if( dir != Direction4Ways.None )
			{
				currentFrameDetectedDirection = dir;
			}
		}
		// ------------------------------------------------------------------------------------------------ //
		static void handleTouch( TouchInfo ti )
		{
			switch( ti.touchType )
			{
				case TouchType.Walk: handleTouchWalk( ti ); break;
			}
		}
		// ------------------------------------------------------------------------------------------------ //
		static Direction4Ways touchPanelControlSwipe()
		{
			currentFrameDetectedDirection = Direction4Ways.None;
			int count;
			TouchCollection tc = TouchPanel.GetState();
			count = tc.Count();
			// update tracked touches
			for( int i = 0; i < count; i++ )
			{
				TouchLocation tl = tc[i];
				TouchInfo ti = getTrackedTouchInfo( tl.Id );
				if( ti == null )
				{
					// New touch: claim a free or evicted slot and set its start and base to the
					// same GUI point, so the swipe distance starts at zero.
					ti = getFreeTouchInfo();
					ti.id = tl.Id;
					ti.initialPosition = GTools.screenToGui( tl.Position );
					ti.initialTime = g.tordeNoTime.totalMilis;
					ti.basePosition = GTools.screenToGui( tl.Position );
					decideTouchType( ref ti );
				}
				// The clearing loop below compares against this stamp; a slot not stamped during
				// this poll is released.
				ti.lastTimeTracked = g.tordeNoTime.totalMilis;
				ti.currentPosition = GTools.screenToGui( tl.Position );
				handleTouch( ti );
			}
			// clear untracked
			for( int i = 0; i < touchInfo.Length; i++ )
			{
				if( touchInfo[i].lastTimeTracked != g.tordeNoTime.totalMilis )
				{
					// Releases a slot whose finger lifted; its old data stays, but id 0 marks it
					// reusable.
					touchInfo[i].id = 0;
				}
			}
			return currentFrameDetectedDirection;
		}
		//
		// ------------------------------------------------------------------------------------------------ //
		// the next three methods are to check where in gui space a tap is
		// top = up
		// bottom = down
		// left = left
		// right = right
		// ------------------------------------------------------------------------------------------------ //
		static Direction4Ways checkTapPosition( Vector2 pos )
		{
			// top part
			if( pos.Y < 80 )
			{
				return Direction4Ways.Up;
			}
			// Below the 80-unit top band, one diagonal runs from (0,80) to the bottom-right corner
			// and the other from (guiWidth,80) to the bottom-left corner. Together they split the
			// rest into left, right, upper and lower triangles, and the side test against each
			// line picks one. Any pair of results not listed gives None.
			Vector2 p1 = new Vector2( 0, 80 ); // left,top
			Vector2 p2 = new Vector2( g.guiWidth, g.guiHeight );
			Vector2 p3 = new Vector2( g.guiWidth, 80 ); // right, top
			Vector2 p4 = new Vector2( 0, g.guiHeight );
			// check if between the two lines
			int s1 = GTools.sideOfALine( p1, p2, pos );
			int s2 = GTools.sideOfALine( p3, p4, pos );
			if( s1 == -1 && s2 == -1 )
			{
				return Direction4Ways.Left;
			}
			if( s1 == +1 && s2 == +1 )
			{
				return Direction4Ways.Right;
			}
			if( s1 == +1 && s2 == -1 )
			{
				return Direction4Ways.Up;
			}
			if( s1 == -1 && s2 == +1 )
			{
				return Direction4Ways.Down;
			}
			return Direction4Ways.None;
		}
		//
		// ------------------------------------------------------------------------------------------------ //
		static Direction4Ways touchPanelControlTap()
		{
			TouchCollection tc = TouchPanel.GetState();
			if( !tc.IsConnected )
			{
				return Direction4Ways.None;
			}
			if( tc.Count() <= 0 )
			{
				return Direction4Ways.None;
			}
			// Only the first touch counts, and its position is read on every poll while the finger
			// stays down.
			TouchLocation tl = tc[0];
			Vector2 coords = GTools.screenToGui( tl.Position );
			return checkTapPosition( coords );
		}
		//
		// ------------------------------------------------------------------------------------------------ //
		public static void addFingerTouchesEffects()
		{
			// Gesture positions are used as given, without screenToGui, unlike the touch paths
			// above.
			int count = Snippets.GestureManager.gestureList.Count();
			for( int i = 0; i < count; i++ )
			{
				GestureSample gs = Snippets.GestureManager.gestureList[i];
				if( gs.GestureType == GestureType.Tap )
				{
					TouchParticleManager.addTouch( gs.Position.X, gs.Position.Y );
				}
			}
		}
		//
		// ------------------------------------------------------------------------------------------------ //
		public static Direction4Ways control()
		{
			Direction4Ways result = Direction4Ways.None;
			// While suspended, this poll returns None and skips particles and back detection.
			// Suspension lifts once the panel reports no touches or more than 2000 ms have passed
			// since disableTouchUntilFingersOut, and input resumes on the next call.
			if( isTouchDisabled() )
			{
				TouchCollection tc = TouchPanel.GetState();
				if( tc.Count == 0 )
				{
					// no touches exist, enable anyways
					_disableTouchUntilFingersOut = false;
				}
				else
				{
					if( Math.Abs( g.tordeNoTime.totalMilis - _disableTouchTime ) > 2000 )
					{
						// this is a failsafe in case we miss a removal from a latestReleased
						_disableTouchUntilFingersOut = false;
					}
				}
				return Direction4Ways.None;
			}
			if( g.cfg.controlMethod == ControlMethod.Tap )
			{
				result = touchPanelControlTap();
			}
			else
			{
				result = touchPanelControlSwipe();
			}
			addFingerTouchesEffects();
			int cnt = Snippets.GestureManager.gestureList.Count();
			for( int i = 0; i < cnt; i++ )
			{
				GestureSample gs = Snippets.GestureManager.gestureList[i];
				// Back button: a tap with X below 64, inside a 64-unit-tall band that starts at Y
				// 80, or at Y 0 when noAdvertsPurchased is set. Example: with the 80 gap, Y 100
				// hits and Y 150 misses.
				if( gs.GestureType == GestureType.Tap && gs.Position.X < 64 )
				{
					int baseBtnTopGap = 80;
					if( g.cfg.noAdvertsPurchased ) // if advert is shown, both take the left, so no offset needed
					{
						baseBtnTopGap = 0;
					}
					if( gs.Position.Y >= baseBtnTopGap && gs.Position.Y < baseBtnTopGap + 64 )
					{
						g.backPressed = true;
					}
				}
			}
			return result;
		}
		// ------------------------------------------------------------------------------------------------ //
		public static void disableTouchUntilFingersOut()
		{
			// The time is recorded so that control()'s fallback measures from this call.
			_disableTouchTime = g.tordeNoTime.totalMilis;
			_disableTouchUntilFingersOut = true;
		}
		// ------------------------------------------------------------------------------------------------ //
		public static bool isTouchDisabled()
		{
			return _disableTouchUntilFingersOut;
		}
	}
}
