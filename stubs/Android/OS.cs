// Stand-in for Android.OS: the saved-state bundle and the device's build description (this machine).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Android.OS
{
	public class Bundle
	{
		private Dictionary<string, string> values = new Dictionary<string, string>();

		public void PutString(string key, string value)
		{
			values[key] = value;
		}

		public void PutInt(string key, int value)
		{
			// Stored as text, so GetString returns it here; Android's GetString gives null for an
			// int.
			values[key] = value.ToString();
		}

		public string GetString(string key)
		{
			string v;
			return values.TryGetValue(key, out v) ? v : null;
		}
	}

	public static class Build
	{
		public static readonly string Manufacturer = RuntimeInformation.OSDescription;
		public static readonly string Model = RuntimeInformation.OSArchitecture.ToString();
		public static readonly string Device = Environment.MachineName;
		public static readonly string Fingerprint = RuntimeInformation.OSDescription + "/" + Environment.MachineName;

		public static class VERSION
		{
			public static readonly string Release = Environment.OSVersion.Version.ToString();
		}
	}
}
