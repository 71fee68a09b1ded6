// Stand-in for Android's launcher: what a phone does when the app's icon is tapped.
using System;
using System.IO;

namespace Android.App
{
	static class Launcher
	{
		static void Main()
		{
			// Android creates the app's private folder at install; the save files go there.
			Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
			new TordeNo.SplashScreen().runLifecycle();
		}
	}
}
