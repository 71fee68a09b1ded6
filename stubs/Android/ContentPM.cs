// Stand-in for Android.Content.PM: the package manager and the manifest's attribute values.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Content;

namespace Android.Content.PM
{
	public class PackageManager
	{
		// The version name is the game assembly's version.
		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			// The package name and flags are ignored, and Signatures stays empty even with the
			// Signatures flag, unlike Android.
			return new PackageInfo { VersionName = typeof(PackageManager).Assembly.GetName().Version.ToString() };
		}

		public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
		{
			// No activity ever matches here.
			return new List<ResolveInfo>();
		}
	}

	public class PackageInfo
	{
		public string VersionName;
		public Signature[] Signatures = new Signature[0];
	}

	public class Signature
	{
		public byte[] ToByteArray()
		{
			return new byte[0];
		}
	}

	public class ResolveInfo
	{
		public ActivityInfo ActivityInfo;
	}

	public class ActivityInfo
	{
		public string Name;
		public string PackageName;
	}

	[Flags]
	public enum PackageInfoFlags
	{
		Signatures = 64,
		MatchDefaultOnly = 0x10000
	}

	public enum ScreenOrientation
	{
		Portrait = 1
	}

	[Flags]
	public enum ConfigChanges
	{
		Keyboard = 0x10,
		KeyboardHidden = 0x20,
		Orientation = 0x80,
		ScreenSize = 0x400
	}

	public enum LaunchMode
	{
		SingleTask = 2
	}
}
