/*
 * Collects touch input each frame in GUI coordinates. Update clears gestureList and drains every
 * pending TouchPanel gesture into it. Positions and deltas are mapped through the offset and zoom
 * set by setGUITransformationParameters. The raw touch state is also stored for getTouchState. Any
 * exception during Update is swallowed, leaving the list filled only as far as it got.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;


namespace Snippets
{
	static class GestureManager
	{
		static Vector2 guiTransformPosition = Vector2.Zero;
		static Vector2 guiTransformZoom = Vector2.One;
		static int extraYOffset = 0;
	
		public static List<GestureSample> gestureList = new List<GestureSample>();

		public static void setupOffsetWindowsPhone(String screenType, int majorVersion)
		{
			
		}

		public static void setGUITransformationParameters(
			int startX, int startY, float zoomX, float zoomY)
		{
			guiTransformPosition = new Vector2(startX, startY);
			guiTransformZoom = new Vector2(zoomX, zoomY);
		}

		/// <summary>
		/// Subtracts the GUI origin, then scales. With start (100,50) and zoom (0.5,0.5), screen
		/// point (300,250) maps to (100,100).
		/// </summary>
		public static Vector2 screenPositionToGUI(Vector2 screenPos)
		{
			return new Vector2(
				(-guiTransformPosition.X + screenPos.X) * guiTransformZoom.X,
				(-guiTransformPosition.Y + screenPos.Y) * guiTransformZoom.Y);
		}

		public static Rectangle screenRectToGUI(Rectangle rect)
		{
			Vector2 pt1 = screenPositionToGUI(new Vector2(rect.X, rect.Y));
			Vector2 pt2 = screenPositionToGUI(new Vector2((rect.X + rect.Width), (rect.Y + rect.Height)));

			int retX = (int)pt1.X;
			int retY = (int)pt1.Y;
			// Width and height come from the mapped corners, so they scale with the zoom;
			// fractions are truncated toward zero.
			int retWidth = (int)(pt2.X - pt1.X);
			int retHeight = (int)(pt2.Y - pt1.Y);

			return new Rectangle(retX, retY, retWidth, retHeight);
		}

		/// <summary>
		/// Deltas are differences, so only the zoom applies to them, not the origin.
		/// </summary>
		private static Vector2 screenDeltaToGame(Vector2 screenDelta)
		{
			return new Vector2(
				screenDelta.X * guiTransformZoom.X,
				screenDelta.Y * guiTransformZoom.Y);
		}

		public static void ClearGestures()
		{
			// Discards pending gestures so they never reach gestureList.
			while (Microsoft.Xna.Framework.Input.Touch.TouchPanel.IsGestureAvailable)
				Microsoft.Xna.Framework.Input.Touch.TouchPanel.ReadGesture();
		}

		private static void receiveTouchPanelGestures()
		{
			while (Microsoft.Xna.Framework.Input.Touch.TouchPanel.IsGestureAvailable)
			{
				GestureSample gs = Microsoft.Xna.Framework.Input.Touch.TouchPanel.ReadGesture();

				// Both positions and both deltas are mapped into GUI space.
				gs = new GestureSample(
					gs.GestureType, gs.Timestamp,
					screenPositionToGUI(new Vector2(gs.Position.X, gs.Position.Y)) + new Vector2(0f, extraYOffset),
					screenPositionToGUI(new Vector2(gs.Position2.X, gs.Position2.Y)) + new Vector2(0f, extraYOffset),
					screenDeltaToGame(gs.Delta),
					screenDeltaToGame(gs.Delta2));

				gestureList.Add(gs);
			}
		}
        
		private static TouchCollection currentTouchState;
		
		private static void updateForTouchControl()
		{
			receiveTouchPanelGestures();
			// The touch state is stored raw, without the GUI transform that the gestures get.
			currentTouchState = TouchPanel.GetState();
		}

		public static void Update(TordeNoTime gt)
		{
			try
			{
				gestureList.Clear();
				updateForTouchControl();
			}
			catch
			{
			}
		}

		public static TouchCollection getTouchState()
		{
			return currentTouchState;
		}
	}
}
