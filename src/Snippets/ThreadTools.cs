using System;
using System.Threading;

namespace Snippets
{
	public static class ThreadTools
	{
		static Action<Action> uiFunc;

		/// <summary>
		/// The platform's way to run work on the UI (GL) thread; Activity1 registers RunOnUiThread.
		/// </summary>
		public static void setUIFunc(Action<Action> runOnUi)
		{
			uiFunc = runOnUi;
		}

		public static void runInUIThread(Action a)
		{
			uiFunc(a);
		}

		public static void runInThreadPool(Action a)
		{
			ThreadPool.QueueUserWorkItem(state => a());
		}
	}
}
