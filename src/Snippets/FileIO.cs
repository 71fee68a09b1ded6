/*
 * Reads and writes whole files as MemoryStreams on Android. Content files come from the app's
 * assets under a Content/ prefix. Local files resolve under the Personal folder, roaming files map
 * to local ones, and global files use the path as given. Missing content or local files give null
 * instead of an exception, and failed writes are dropped without notice.
 */
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System.IO;
using System.IO.IsolatedStorage;
using Android.Content.Res;

namespace Snippets
{
	static class FileIO
	{
		public static void initialize()
		{

		}

		static Stream openAssetFile(String fn)
		{
			try
			{
				return TordeNo.g.AndroidAssets.Open(fn);
			}
			catch
			{
				return null;
			}
		}

		/// Content ////////////////////////////////////////
		public static MemoryStream readContentFile(String fn)
		{
			// Backslashes become slashes, and Content/ is added unless it is already there, so
			// "Sprites\a.png" opens asset "Content/Sprites/a.png".
			fn = fn.Replace("\\", "/");
			if (!(fn.StartsWith("Content/")))
				fn = "Content/" + fn;

			Stream s = openAssetFile(fn);
			if (s == null)
				return null;

			MemoryStream ms = new MemoryStream();
			using (s)
				s.CopyTo(ms);

			// Wrapping the copied bytes in a new stream returns one positioned at 0 whose length
			// is exactly the data's.
			ms = new MemoryStream(ms.ToArray());

			return ms;
		}

		public static bool contentFileExists(String fn)
		{
			fn = fn.Replace("\\", "/");
			if (!(fn.StartsWith("Content/")))
				fn = "Content/" + fn;
		
			// If the asset opens, it exists; the stream is disposed at once, and a null stream
			// falls through to false.
			using (Stream s = openAssetFile(fn))
				if (s != null)
					return true;
			return false;
		}


		/// Roaming /////////////////////////////////////
		public static MemoryStream readRoamingFile(String fn)
		{
			return readLocalFile(fn);
		}

		public static void writeRoamingFile(String fn, MemoryStream ms)
		{
			writeLocalFile(fn, ms);
		}


		////
		public static MemoryStream readGlobalFile(String fn)
		{
			return readGenericFile(fn);
		}

		public static void writeGlobalFile(String fn, MemoryStream ms)
		{
			writeGenericFile(fn, ms);
		}


		//// LOCAL //////////////////////////////////////



		
		private static String getLocalFileName(String fn)
		{
			fn = fn.Replace("\\", "/");
			// Path.Combine returns fn unchanged when it is already rooted, so absolute paths
			// bypass the Personal folder.
			String dir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			return System.IO.Path.Combine(dir,fn);
		}
		
		public static MemoryStream readLocalFile(String fn)
		{
			return readGenericFile(getLocalFileName(fn));
		}

		public static void writeLocalFile(String fn, MemoryStream ms)
		{
			String pathedFN = getLocalFileName(fn);
			
			writeGenericFile(pathedFN, ms);
		}

		public static bool localFileExists(String fn)
		{
			String pathedFN = getLocalFileName(fn);

			try
			{
				// Existence is tested by opening the file for read, so a file that exists but
				// cannot be read also reports false.
				using (FileStream fs = new FileStream(pathedFN, System.IO.FileMode.Open, FileAccess.Read))
					return fs != null;
			}
			catch(Exception e)
			{
				cpp.unused(e);
				return false;
			}
		}

		public static bool eraseLocalFile(String fn)
		{
			String pathedFN = getLocalFileName(fn);
			try
			{
				// File.Delete does not throw when the file is missing, so erasing a nonexistent
				// file still returns true.
				System.IO.File.Delete(pathedFN);
				return true;
			}
			catch(Exception e)
			{
				cpp.unused(e);
				return false;
			}
		}
		
	/// GENERIC ////////////////////////////////////////

		static MemoryStream readGenericFile(String fn)
		{	
			try
			{
				using (FileStream fs = new FileStream(fn, System.IO.FileMode.Open, FileAccess.Read))
				{
					// The whole file is read in one call into a buffer sized from its length and
					// wrapped without a further copy.
					long fileSize = fs.Length;
					byte[] fileData = new byte[fileSize];
					fs.Read(fileData, 0, (int)fileSize);

					return new MemoryStream(fileData);
				}
			}
			catch
			{
				return null;
			}
		}

		static void writeGenericFile(String fn, MemoryStream ms)
		{
			try
			{
				// Create truncates an existing file, so each write replaces all its content with
				// all of ms, whatever ms's Position is.
				using (FileStream fs = new FileStream(fn, System.IO.FileMode.Create, FileAccess.Write))
				{
					Byte[] b = ms.ToArray();
					fs.Write(b, 0, (int)ms.Length);
					fs.Close();
				}
			}
			catch(Exception e)
			{
				cpp.unused(e);
			}
		}
	}
}
