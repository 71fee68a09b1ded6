// Stand-in for Android.Content: the app's context (assets, package, content resolver, resources) and intents.
using System;

namespace Android.Content
{
	public class Context : Java.Lang.Object
	{
		public Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();

		public Android.Content.PM.PackageManager PackageManager { get; } = new Android.Content.PM.PackageManager();

		public string PackageName
		{
			get { return "com.dorraren.tordeno"; }
		}

		public Android.Content.Res.AssetManager Assets { get; } = new Android.Content.Res.AssetManager();

		public ContentResolver ContentResolver { get; } = new ContentResolver();

		// A link to view (browser, market) is shown as a line on standard output.
		public void StartActivity(Intent intent)
		{
			// Android starts a matching activity for any intent; this stub only prints view
			// intents and ignores all others, so a send intent does nothing.
			if (intent.Action == Intent.ActionView)
				Console.WriteLine("open " + intent.Data);
		}
	}

	public class ContentResolver
	{
	}

	public class Intent
	{
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraStream = "android.intent.extra.STREAM";

		internal readonly string Action;
		internal readonly Android.Net.Uri Data;

		public Intent(string action)
		{
			Action = action;
		}

		public Intent(string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public Intent PutExtra(string name, string value)
		{
			return this;
		}

		public Intent PutExtra(string name, Android.Net.Uri value)
		{
			return this;
		}

		public Intent SetType(string type)
		{
			return this;
		}

		public Intent SetClassName(string packageName, string className)
		{
			return this;
		}

		public string GetStringExtra(string name)
		{
			// Always null here, because PutExtra drops its value; Android returns the string that
			// PutExtra stored.
			return null;
		}

		public Android.OS.Bundle Extras
		{
			get { return new Android.OS.Bundle(); }
		}
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		public abstract void OnReceive(Context context, Intent intent);
	}

	public class BroadcastReceiverAttribute : Attribute
	{
	}
}
