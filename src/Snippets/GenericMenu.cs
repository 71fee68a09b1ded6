/*
 * Keeps a stack of up to 16 menus in a fixed array, where currentMenu counts the filled slots.
 * Only the top menu gets Update and Draw. Menus are initialized when added or replaced. back pops
 * the top, raises evtGoBackMenu, then tells the newly exposed menu it regained focus.
 */
using Microsoft.Xna.Framework.Graphics;
using TordeNo;

namespace Snippets
{
	abstract class GenericMenu
	{
		public abstract void Initialize();
		public abstract void Draw(TordeNoTime gameTime);
		public virtual void gotFocusFromBack()
		{
		}
		public virtual void Update(TordeNoTime gameTime)
		{ 
		}
	}

	class GenericMenuManager
	{
		const int MaxStackedMenus = 16;

		GenericMenu[] menuStack = new GenericMenu[MaxStackedMenus];
		int currentMenu = 0;

		public delegate void GoBackMenu();
		public GoBackMenu evtGoBackMenu;

		public void clear()
		{
			// Only the count is reset; the old menus stay in the array until they are overwritten.
			currentMenu = 0;
		}

		public void addMenu(GenericMenu menu)
		{
			// A seventeenth addMenu is dropped, and that menu is not initialized.
			if (currentMenu >= MaxStackedMenus)
				return;

			menuStack[currentMenu++] = menu;
			menu.Initialize();
		}

		/// <summary>
		/// Overwrites the top slot, also on a full stack; on an empty stack the menu becomes the
		/// first.
		/// </summary>
		public void replaceMenu(GenericMenu menu)
		{
			if (currentMenu > 0)
				currentMenu --;
			menuStack[currentMenu++] = menu;
			menu.Initialize();
		}

		public void back()
		{
			if (currentMenu > 0)
			{
				currentMenu --;
				if (evtGoBackMenu != null)
					evtGoBackMenu();
				if (currentMenu > 0)
					menuStack[currentMenu - 1].gotFocusFromBack();
			}
		}

		public GenericMenu getCurrentMenu()
		{
			if (currentMenu > 0)
				return menuStack[currentMenu - 1];
			return null;
		}

		public void Update(TordeNoTime gameTime)
		{
			if (currentMenu > 0)
				menuStack[currentMenu - 1].Update(gameTime);
		}

		public void Draw(TordeNoTime gameTime)
		{
			if (currentMenu > 0)
				menuStack[currentMenu-1].Draw(gameTime);
		}
	}

}
