/*
 * Builds an immediate-mode GUI each frame. startDraw keeps last frame's items in prevMenu and
 * starts a new list with a root container. Callers then add elements and nested containers, draw
 * renders them in list order, and RtUpdate maps taps to element IDs. Each container's rectangle is
 * offset by the enclosing one, and popContainer closes a level by appending a marker of width -1.
 * searchPreviousItemByID lets an element find its counterpart from the previous frame by ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using TordeNo;

namespace TordeNo.Gui2
{
	class InvisibleButton
	{
		public static void place(String menuID, SpriteBatch spriteBatch, Rectangle rect, bool draw = false)
		{
		}

		public static void place(String menuID, SpriteBatch spriteBatch, 
			int x, int y, int width, int height, bool draw = false)
		{
			place(menuID, spriteBatch, new Rectangle(x, y, width, height), draw);
		}
	}


	public abstract class GuiElement
	{
		public String elementID;
		
		public Rectangle rect;
		
		public abstract void draw(SpriteBatch batch);

		public virtual void update()
		{
		}

		public virtual void onMouseOver()
		{
		}
	}

	
	class Container : GuiElement
	{
		public bool debugDraw;
	
		public override void draw(SpriteBatch batch)
		{
			// The debug overlay draws the rectangle in magenta at alpha 128.
			if (debugDraw)
				Snippets.RectangleDrawer.draw(batch, new Rectangle(rect.X, rect.Y, rect.Width, rect.Height), new Color(255, 0, 255, 128), -1f);
		}

		public int Width
		{
			get
			{
				return rect.Width;
			}
		}

		public int Height
		{
			get
			{
				return rect.Height;
			}
		}
	}


	class MenuItems
	{
		public List<GuiElement> itemList = new List<GuiElement>();

		public void Clear()
		{
			itemList.Clear();
		}

		public void Add(GuiElement elem)
		{
			itemList.Add(elem);
		}
	}

	static class Menu
	{
		static MenuItems currentMenu = new MenuItems();
		static MenuItems prevMenu = new MenuItems();

		static List<Container> containerWorkList = new List<Container>();
		
		/// <summary>
		/// Set by startDraw and used by draw, so draw needs a startDraw earlier in the frame.
		/// </summary>
		internal static SpriteBatch currentBatch;
		
		public static Container startDraw(SpriteBatch batch,
			int x = 0, int y = 0, int guiWidth = -1, int guiHeight = -1
			)
		{
			currentBatch = batch;
	
			// A value of -1 selects g.guiWidth or g.guiHeight.
			if (guiWidth == -1)
				guiWidth = g.guiWidth;
			if (guiHeight == -1)
				guiHeight = g.guiHeight;

			// Items are copied by reference into prevMenu before the current list is cleared, so
			// last frame's elements stay reachable for searchPreviousItemByID.
			prevMenu.Clear();
			foreach (GuiElement e in currentMenu.itemList)
				prevMenu.Add(e);

			currentMenu.Clear();
			return pushContainer(new Rectangle(x, y, guiWidth, guiHeight));
		}
				
		/// <summary>
		/// The last pushed container that no pop marker closes gives the current origin; an empty
		/// rectangle (0,0) is returned when there is none.
		/// </summary>
		public static Rectangle getCurrentContainerRect()
		{
			// Walks backward, counting markers. For items [A at (10,20), B, marker], the marker
			// makes pops 1, B uses it up, and A's rect is returned.
			int pops = 0;
			for (int i = currentMenu.itemList.Count() - 1; i >= 0; --i)
				if ((currentMenu.itemList[i] is Container))
					if ((currentMenu.itemList[i] as Container).rect.Width == -1)
						pops++;
					else if (pops-- == 0)
						return (currentMenu.itemList[i] as Container).rect;

			return new Rectangle();
		}

		// by default should place new menu with an offset to our current container rect???
		public static Container pushContainer(Rectangle containerRect, bool debugDraw=false)
		{
			// The new rect is offset by the current container's origin, so with a parent at
			// (10,20), a push at (5,5) lands at (15,25). The size is left unchanged.
			Rectangle cr = getCurrentContainerRect();

			Container c = new Container();
			c.rect = containerRect;
			c.rect.X += cr.X;
			c.rect.Y += cr.Y;
			c.debugDraw = debugDraw;

			currentMenu.Add(c);
			return c;
		}

		public static void popContainer()
		{
			// Popping pushes a marker container, width -1, that closes the current one, so the
			// parent's origin applies again.
			pushContainer(new Rectangle(-1, -1, -1, -1));
		}


		/// <summary>
		/// IDs are compared with ==, so a null id matches the first earlier element that has no ID.
		/// </summary>
		public static GuiElement searchPreviousItemByID(String id)
		{
			foreach (GuiElement ge in prevMenu.itemList)
				if (ge.elementID == id)
					return ge;

			return null;
		}

		public static void addMenuItem(GuiElement item)
		{
			currentMenu.Add(item);
		}

		public static void draw()
		{
			foreach (GuiElement currentMenuItem in currentMenu.itemList)
				currentMenuItem.draw(currentBatch);
		}

		/// <summary>
		/// Returns the first element in list order that has an ID and whose rectangle contains the
		/// point, edges included; containers are skipped.
		/// </summary>
		private static String scanItemListForPosition(float x, float y)
		{
			foreach (GuiElement currentMenuItem in currentMenu.itemList)
			{
				if (currentMenuItem is Container)
					continue;

				if (String.IsNullOrEmpty(currentMenuItem.elementID))
					continue;

				if (x < currentMenuItem.rect.X)
					continue;
				if (y < currentMenuItem.rect.Y)
					continue;
				if (x > currentMenuItem.rect.X + currentMenuItem.rect.Width)
					continue;
				if (y > currentMenuItem.rect.Y + currentMenuItem.rect.Height)
					continue;

				return currentMenuItem.elementID;
			}

			return null;
		}

		/// <summary>
		/// Looks only at taps in this frame's gestureList. The first tap that hits an element
		/// decides the result; otherwise the method returns false with a null option.
		/// </summary>
		public static bool RtUpdate(out String choosenOption)
		{
			choosenOption = null;

			foreach (GestureSample gs in Snippets.GestureManager.gestureList)
			{
				if (gs.GestureType == GestureType.Tap)
				{
					String option = scanItemListForPosition(gs.Position.X, gs.Position.Y);
					if (option != null)
					{
						choosenOption = option;
						return true;
					}
				}
			}

			return false;
		}
	}
}
