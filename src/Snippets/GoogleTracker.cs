using System;
using System.Net.Http;

namespace Snippets
{
	/// <summary>
	/// Usage analytics: each hit goes in the background as one GET of Google Analytics' measurement protocol
	/// (v=1, tid, cid, t, ec/ea/el, an, av) to the analytics address; a failed hit is dropped. keepAlive and
	/// requiresKeepAlive are called from NetThread: they only read the fields and write lastHit, and HttpClient
	/// may be shared by threads.
	/// </summary>
	class GoogleTracker
	{
		public delegate bool CheckExitAppFunc();
		public delegate int GetTimeInMilisFunc();

		static HttpClient client = new HttpClient();

		string trackingId, appName, version, userId;
		CheckExitAppFunc exiting;
		GetTimeInMilisFunc now;
		int lastHit;

		public GoogleTracker(string _trackingId, string _appName, string _version, CheckExitAppFunc _exiting, GetTimeInMilisFunc _now)
		{
			trackingId = _trackingId;
			appName = _appName;
			version = _version;
			exiting = _exiting;
			now = _now;
		}

		/// <summary>
		/// The setting TORDENO_SERVER (e.g. http://127.0.0.1:8093/) takes the place of the scheme, host and port of
		/// an address of the game's servers, keeping its path; unset, the address stays.
		/// </summary>
		public static string serverAddress(string url)
		{
			string server = Environment.GetEnvironmentVariable("TORDENO_SERVER");
			return string.IsNullOrEmpty(server) ? url : server.TrimEnd('/') + new Uri(url).PathAndQuery;
		}

		public void setUserID(string id)
		{
			userId = id;
		}

		public void trackStart()
		{
			send("t=event&sc=start&ec=app&ea=start");
		}

		public void trackEvent(string category, string action, string label = null)
		{
			send("t=event&ec=" + Uri.EscapeDataString(category) + "&ea=" + Uri.EscapeDataString(action) + (label == null ? "" : "&el=" + Uri.EscapeDataString(label)));
		}

		// A keep-alive once a minute without other hits.
		public bool requiresKeepAlive()
		{
			return now() - lastHit > 60000;
		}

		public void keepAlive(string screen)
		{
			send("t=screenview&cd=" + Uri.EscapeDataString(screen));
		}

		void send(string hit)
		{
			if (exiting()) return;
			lastHit = now();
			string url = string.Format("{0}?v=1&tid={1}&cid={2}&an={3}&av={4}&{5}", serverAddress("http://www.google-analytics.com/collect"),
				Uri.EscapeDataString(trackingId), Uri.EscapeDataString(userId ?? ""), Uri.EscapeDataString(appName), Uri.EscapeDataString(version), hit);
			client.GetAsync(url).ContinueWith(t => t.Exception);
		}
	}
}
