// Stand-in for Android.App: the activity and its lifecycle, as Android's launcher drives it.
using System;
using System.Collections.Concurrent;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
	public class Activity : Context
	{
		// The thread the activities run on; the game loop runs on it too (Game.Run blocks inside OnCreate).
		private static Thread uiThread;
		internal static readonly ConcurrentQueue<Action> uiActions = new ConcurrentQueue<Action>();

		// What Android does with a started activity: create, resume, and when it is left, pause and destroy.
		internal void runLifecycle()
		{
			uiThread = Thread.CurrentThread;
			OnCreate(null);
			OnResume();
			OnPause();
			OnDestroy();
		}

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnResume()
		{
		}

		protected virtual void OnPause()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		protected virtual void OnSaveInstanceState(Bundle outState)
		{
		}

		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
		}

		public virtual void SetContentView(View view)
		{
		}

		public void StartActivity(Type type)
		{
			((Activity)Activator.CreateInstance(type)).runLifecycle();
		}

		public void RunOnUiThread(Action action)
		{
			if (Thread.CurrentThread == uiThread)
				action();
			else
				uiActions.Enqueue(action);
		}
	}

	public class ActivityAttribute : Attribute
	{
		public string Label;
		public string Icon;
		public string Theme;
		public bool MainLauncher;
		public bool AlwaysRetainTaskState;
		public bool NoHistory;
		public ScreenOrientation ScreenOrientation;
		public ConfigChanges ConfigurationChanges;
		public LaunchMode LaunchMode;
	}

	public class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions)
		{
		}
	}

	public enum Result
	{
		Canceled = 0,
		Ok = -1
	}
}
