// Stand-in for Android.Provider.Settings.Secure: ANDROID_ID is a stable id of this machine.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Android.Content;

namespace Android.Provider
{
	public static class Settings
	{
		public static class Secure
		{
			public const string AndroidId = "android_id";

			// 16 hex digits derived from the machine id (or the host name when there is none).
			public static string GetString(ContentResolver resolver, string name)
			{
				string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
				return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(id)), 0, 8).ToLowerInvariant();
			}
		}
	}
}
