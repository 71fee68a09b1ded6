/*
 * Collects the tap rectangles registered while drawing and matches tap gestures against them.
 * RtDraw must run first, creating the pool and clearing the previous frame's options; drawing code
 * then adds rectangles, and RtUpdate checks taps against whatever was registered since the last
 * RtDraw.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using Snippets;

namespace TordeNo.Gui
{
	class MenuGenerator
	{
		const int MaxMenuOptions = 64;

		class RtMenuOption
		{
			public Rectangle rect;
			public string id;
		}

		static RtMenuOption[] rtMenuOptionPool;
		static int currentMenuOptionPool;

		static List<RtMenuOption> optionList = new List<RtMenuOption>();
		
		public static void addRectangle(Rectangle rect, string id)
		{
			// Reuses pooled objects, so a call before the first RtDraw hits the null pool, and
			// more than 64 calls between resets run past the array.
			RtMenuOption opt = rtMenuOptionPool[currentMenuOptionPool++];
			opt.rect = rect;
			opt.id = id;
			
			optionList.Add(opt);
		}
	
		public static void RtDraw()
		{
			if(rtMenuOptionPool == null)
			{
				rtMenuOptionPool = new RtMenuOption[MaxMenuOptions];
				for(int n=0; n<MaxMenuOptions; n++)
					rtMenuOptionPool[n] = new RtMenuOption();
			}
			
			optionList.Clear();
			currentMenuOptionPool = 0;
		}
	
		public static bool RtUpdate(out string choosenOption)
		{
			choosenOption = null;
			
			var gestures = GestureManager.gestureList;

			foreach(GestureSample gesture in gestures)
			{
				if(gesture.GestureType == GestureType.Tap)
				{
					foreach(RtMenuOption opt in optionList)
					{
						// Edges count on both sides, so a rectangle at X 10 with width 20 accepts
						// taps from 10 to 30; the first registered match wins.
						if(opt.rect.X <= gesture.Position.X &&
							opt.rect.Y <= gesture.Position.Y &&
							opt.rect.X + opt.rect.Width >= gesture.Position.X &&
							opt.rect.Y + opt.rect.Height >= gesture.Position.Y
							)
						{
							choosenOption = opt.id;
							return true;
						}
					}
				}
			}
			
			return false;
		}
	}
}
