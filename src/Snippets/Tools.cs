using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using TordeNo;

namespace Snippets
{
	public static class Tools
	{
		//// Content ////////////////////////////////////////

		/// <summary>
		/// Loads through the content manager; null when the asset is missing or cannot be loaded.
		/// </summary>
		static T safeLoad<T>(string contentName)
		{
			try
			{
				return g.Content.Load<T>(contentName);
			}
			catch (Exception e)
			{
				cpp.unused(e);
				return default(T);
			}
		}

		public static Texture2D safeLoadTexture2D(string contentName)
		{
			return safeLoad<Texture2D>(contentName);
		}

		public static Model safeLoadModel(string contentName)
		{
			return safeLoad<Model>(contentName);
		}

		public static Song safeLoadSong(string contentName)
		{
			return safeLoad<Song>(contentName);
		}

		public static SoundEffect safeLoadSoundEffect(string contentName)
		{
			return safeLoad<SoundEffect>(contentName);
		}

		/// <summary>
		/// An image (png, jpg) from a stream; null when it cannot be read. Call it on the UI thread.
		/// </summary>
		public static Texture2D safeLoadFromStream(Stream s)
		{
			try
			{
				return Texture2D.FromStream(g.GraphicsDevice, s);
			}
			catch (Exception e)
			{
				cpp.unused(e);
				return null;
			}
		}

		/// <summary>
		/// An image file of the content folder, not built by the content pipeline; null when missing.
		/// </summary>
		public static Texture2D safeLoadRawTexture2D(string fn)
		{
			MemoryStream ms = FileIO.readContentFile(fn);
			if (ms == null)
				return null;
			return safeLoadFromStream(ms);
		}

		public static bool gameHasMediaPlayerControl()
		{
			return MediaPlayer.GameHasControl;
		}

		//// Links and dialogs //////////////////////////////

		public static void openBrowser(string url)
		{
			g.activity.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)));
		}

		/// <summary>
		/// The store page of a package; a link (market://..., http://...) is opened as it is.
		/// </summary>
		public static void openMarketplace(string packageOrLink)
		{
			if (packageOrLink.Contains("://"))
				openBrowser(packageOrLink);
			else
				openBrowser("market://details?id=" + packageOrLink);
		}

		/// <summary>
		/// The maker's page in the store, with all its games.
		/// </summary>
		public static void openOurGames(int gameID, int onlineID)
		{
			openBrowser("market://search?q=pub:Dorraren");
		}

		/// <summary>
		/// A message the player dismisses; the game goes on meanwhile. There is no dialog on this
		/// platform yet: it is written to standard output.
		/// </summary>
		public static void asyncMessageBox(string title, string text)
		{
			Console.WriteLine("dialog " + title + ": " + text);
		}

		/// <summary>
		/// A yes/no question; cb gets the answer. There is no dialog on this platform yet: the question
		/// is written to standard output and stays unanswered (cb is not called).
		/// </summary>
		public static void asyncMessageQuestion(string title, string text, string yes, string no, Action<bool> cb)
		{
			Console.WriteLine("dialog " + title + ": " + text + " [" + yes + "/" + no + "]");
		}

		//// Game ///////////////////////////////////////////

		public static void forceExit(string msg, Exception e = null)
		{
			Console.Error.WriteLine("forceExit: " + msg + (e != null ? "\n" + e : ""));
			g.mainFSM.Exit();
		}

		public static string getGameVersionString(bool full)
		{
			if (full)
				return g.packageVersion + "." + XNAMain.gameVersion;
			return XNAMain.gameVersion.ToString();
		}

		/// <summary>
		/// Stops in the debugger, if one is attached (a case that should never happen).
		/// </summary>
		public static void int3()
		{
			if (Debugger.IsAttached)
				Debugger.Break();
		}

		public static Task doNothingAsync()
		{
			return Task.CompletedTask;
		}

		//// Maths and text /////////////////////////////////

		public static float clampF(float v, float min, float max)
		{
			return MathHelper.Clamp(v, min, max);
		}

		public static float sqr(float x)
		{
			return x * x;
		}

		/// <summary>
		/// Lerp with t held within 0..1.
		/// </summary>
		public static float lerpWithSaturation(float a, float b, float t)
		{
			return MathHelper.Lerp(a, b, MathHelper.Clamp(t, 0, 1));
		}

		/// <summary>
		/// A 24-bit checksum of the text, the same on every machine.
		/// </summary>
		public static int checksum24bits(string s)
		{
			int crc = 0;
			foreach (char c in s)
				crc = (crc * 31 + c) & 0xFFFFFF;
			return crc;
		}
	}
}
