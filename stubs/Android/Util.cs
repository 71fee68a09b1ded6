// Stand-in for Android.Util: the log and Base64 (only the Facebook key-hash helper, never called, uses them).
using System;

namespace Android.Util
{
	public static class Log
	{
		public static int Error(string tag, string msg)
		{
			Console.Error.WriteLine(tag + ": " + msg);
			return 0;
		}
	}

	public static class Base64
	{
		public static string EncodeToString(byte[] input, Base64Flags flags)
		{
			return Convert.ToBase64String(input);
		}
	}

	[Flags]
	public enum Base64Flags
	{
		Default = 0
	}
}
