// Stand-in for the game's web service (hello.php, debugLog.php, ... under /pacman/<store>/v3/), its ad server
// (/ads/dorrarenAds/requestAdAndroid.php), the analytics collector (/collect) and Facebook's profile pictures
// (/<user id>/picture, a blank one). Started with
// `dotnet run --project stubs/GameServer -- <port>`, it listens on 127.0.0.1 only, prints every request and keeps
// nothing beyond what it prints.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Snippets;

namespace GameServer
{
	static class Program
	{
		// NetThread's password
		const string password = "ENCRYPTION_PASSWORD_PLACEHOLDER";
		// a PNG of one white pixel
		const string blankPicture = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC";

		static void Main(string[] args)
		{
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
			listener.Start();
			Console.WriteLine("listening on 127.0.0.1:" + args[0]);
			while (true)
			{
				HttpListenerContext c = listener.GetContext();
				MemoryStream reply = new MemoryStream();
				c.Response.StatusCode = answer(c.Request, new KMLWriter(reply));
				c.Response.ContentLength64 = reply.Length;
				c.Response.OutputStream.Write(reply.ToArray());
				c.Response.Close();
			}
		}

		static int answer(HttpListenerRequest r, KMLWriter reply)
		{
			string path = r.Url.AbsolutePath;
			if (path.EndsWith("/collect"))
			{
				Console.WriteLine("analytics " + string.Join(" ", r.QueryString.AllKeys.Select(k => k + "=" + r.QueryString[k])));
				return 200;
			}
			if (path.EndsWith("/picture"))
			{
				Console.WriteLine("picture " + path);
				reply.getStream().Write(Convert.FromBase64String(blankPicture));
				return 200;
			}
			if (path.EndsWith("/requestAdAndroid.php"))
			{
				Console.WriteLine("ad request " + r.Url.Query + ": no ad");
				reply.writeProperty("id", -1);
				return 200;
			}
			if (r.QueryString["data"] == null)
			{
				Console.WriteLine("not here: " + r.RawUrl);
				return 404;
			}

			// the request: the caller's properties, then action, rand, ANID and id (NetThread.sendMessage)
			bool ok;
			KMLReader kml = new KMLReader(new MemoryStream(new Encryption().decryptToArray(r.QueryString["data"], password, out ok)));
			StringBuilder text = new StringBuilder();
			string key, action = null, anid = "";
			while (kml.readHeader(out key) == KMLReaderStatus.Ok)
			{
				string value = kml.readString();
				text.Append(" " + key + "=" + value);
				if (key == "action") action = value;
				if (key == "ANID") anid = value;
			}
			Console.WriteLine(Path.GetFileName(path) + " " + (ok ? action + ":" + text : "undecryptable data"));

			if (action == "HELLO")
			{
				// the online id made from the device id, the server time, and the ad order: banners from AdMob (g)
				// then the game's own ad server (6), interstitials from AdBuddiz (b) then the game's own ads (6)
				int id = anid.Aggregate(1, (h, ch) => (h * 31 + ch) & 0xFFFFFF);
				Console.WriteLine("answer id=" + id);
				reply.writeProperty("id", id);
				reply.writeProperty("time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
				reply.writeProperty("adList", "{adOrder}g,6\n");
				reply.writeProperty("intList", "{intOrder}b,6\n");
			}
			return 200;
		}
	}
}
