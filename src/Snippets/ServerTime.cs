using System;
using System.Globalization;

namespace Snippets
{
	/// <summary>
	/// The server's clock: the time the server sent in its HELLO reply, moved on by the local time
	/// elapsed since then. Local time until the server has answered.
	/// </summary>
	public static class ServerTime
	{
		static TimeSpan offset = TimeSpan.Zero;

		/// <param name="t">The server time, "yyyy-MM-dd HH:mm:ss".</param>
		public static void setServerTime(string t)
		{
			DateTime serverTime;
			if (DateTime.TryParse(t, CultureInfo.InvariantCulture, DateTimeStyles.None, out serverTime))
				offset = serverTime - DateTime.Now;
		}

		public static string getServerTimeAsSQLString()
		{
			return (DateTime.Now + offset).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}
	}
}
