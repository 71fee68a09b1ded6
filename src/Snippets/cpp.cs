using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace Snippets
{
	/// <summary>
	/// C-style helpers.
	/// </summary>
	public static class cpp
	{
		/// <summary>
		/// Like C atoi: skips leading blanks, reads an optional sign and the digits that follow, and
		/// gives 0 when there are none.
		/// </summary>
		public static int atoi(this string s)
		{
			if (s == null)
				return 0;
			int i = 0;
			while (i < s.Length && char.IsWhiteSpace(s[i]))
				i++;
			int sign = 1;
			if (i < s.Length && (s[i] == '-' || s[i] == '+'))
			{
				if (s[i] == '-')
					sign = -1;
				i++;
			}
			int n = 0;
			while (i < s.Length && s[i] >= '0' && s[i] <= '9')
				n = n * 10 + (s[i++] - '0');
			return sign * n;
		}

		/// For values that come as object (KMLTree.getValue), which hold text.
		public static int atoi(object o)
		{
			return atoi(o as string);
		}

		public static float atof(string s, float def = 0)
		{
			float f;
			if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
				return f;
			return def;
		}

		public static void sleep(int ms)
		{
			Thread.Sleep(ms);
		}

		public static int rand()
		{
			return Random.Shared.Next();
		}

		/// max is excluded.
		public static int randBetween(int min, int max)
		{
			return Random.Shared.Next(min, max);
		}

		public static float fRandBetween(float min, float max)
		{
			return min + Random.Shared.NextSingle() * (max - min);
		}

		public static bool chance(int percent)
		{
			return Random.Shared.Next(100) < percent;
		}

		public static byte[] stringToBytes(string s)
		{
			return Encoding.UTF8.GetBytes(s);
		}

		public static string bytesToString(byte[] b)
		{
			return Encoding.UTF8.GetString(b);
		}

		public static string removeExtension(this string fn)
		{
			return Path.ChangeExtension(fn, null);
		}

		/// Silences the unused-variable warning for a caught exception.
		public static void unused(this Exception e)
		{
		}
	}
}
