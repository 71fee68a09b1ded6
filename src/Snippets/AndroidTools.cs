/*
 * Static, independent Android helpers that query device traits, turn files and textures into
 * texture or JPEG data, and hand text to an external app through an intent. The only shared state
 * is maliRevision, which checkFaultyMaliShaders rewrites on every call.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Net;
using Java.Util.Zip;
using Java.Nio;

using Xamarin;
using Java.Security;
using Java.Security.Spec;
using Java.Security.Cert;
using Java.Security.Interfaces;
using Android.Hardware;

namespace Snippets
{
	static class AndroidTools
	{
		public static bool isTablet(Context context)
		{
			// Masking with SizeMask isolates the size class from the other layout flags; large and
			// xlarge count as tablet, normal and small do not.
			bool TabletLayoutXLarge = (context.Resources.Configuration.ScreenLayout & ScreenLayout.SizeMask) == ScreenLayout.SizeXlarge;
			bool TabletLayoutLarge = (context.Resources.Configuration.ScreenLayout & ScreenLayout.SizeMask) == ScreenLayout.SizeLarge;
			return TabletLayoutXLarge || TabletLayoutLarge;
		}
		
		public static string maliRevision;
		
		/// <summary>
		/// Returns false at once unless the GPU name contains Mali-400 MP; then it returns false
		/// only when the driver revision number reaches 32013, and true otherwise, including an
		/// unreadable file, no revision found or any exception.
		/// </summary>
		public static bool checkFaultyMaliShaders()
		{
			maliRevision = "";
			int i;
			var gpu = PlatformInfo.getGPU();
			if (gpu.Contains("Mali-400 MP") == false)
			{
				return false;
			}
			try
			{
				MemoryStream f = FileIO.readLocalFile("/system/lib/libMali.so");
				if (f == null)
				{
					return true;
				}
				var bytes = f.ToArray();
				for (i = 0; i < bytes.Length; i++)
				{
					if (bytes[i] == 82 && bytes[i + 1] == 69 && bytes[i + 2] == 86)
					{
						var str = System.Text.Encoding.ASCII.GetString(bytes, i, 26);
						if (str.StartsWith ("REVISION=Linux-r"))
						{
							maliRevision = str;
							var num = "";
							// Reusing i does not disturb the outer scan because both branches
							// below return. Every digit of the 26 characters is kept in order:
							// digits 3, 2, 0, 1 give 3201, which is below 32013, so the method
							// returns true.
							for (i = 0; i < str.Length; i++)
							{
								if (str[i] >= '0' && str[i] <= '9')
								{
									num = num + str[i];
								}
							}
							if (cpp.atoi(num) < 32013)
							{
								return true;
							}
							return false;
						}
					}
				}
			}
			catch
			{
				
			}
			return true;
		}
		
		/// <summary>
		/// Returns null when decompression fails or the first six bytes miss the fixed signature;
		/// otherwise builds an ETC1 texture without mipmaps from the data after the 16-byte header.
		/// </summary>
		public static Microsoft.Xna.Framework.Graphics.Texture2D loadETC1(Microsoft.Xna.Framework.Graphics.GraphicsDevice gd, string fn)
		{
			var ms = FileIO.readContentFile(fn);
			ms = GZipTools.getDecompressedStream(ms);
			if (ms == null)
			{
				return null;
			}
			var bytes = ms.ToArray();
			if (bytes[0] != 80)
			{
				return null;
			}
			if (bytes[1] != 75)
			{
				return null;
			}
			if (bytes[2] != 77)
			{
				return null;
			} 
			if (bytes[3] != ' ')
			{
				return null;
			}
			if (bytes[4] != '1')
			{
				return null;
			} 
			if (bytes[5] != '0')
			{
				return null;
			}
			// Header fields are big-endian: bytes 8 and 9 holding 1 and 0 give a width of 256.
			var format = bytes[6] * 256 + bytes[7];
			var width = bytes[8] * 256 + bytes[9];
			var height = bytes[10] * 256 + bytes[11];
			var origWidthHigh = bytes[12];
			var origWidthLow = bytes[13];
			var origHeightHigh = bytes[14];
			var origHeightLow = bytes[15];
			// ETC1 stores each 4x4 pixel block in 8 bytes: 256 by 128 pixels need 64 * 32 * 8 =
			// 16384 bytes.
			int dataSize = (width / 4 * (height / 4)) * 8;
			if (format != 0)
			{
				throw new Exception ("Unknown format!");
			}
			var ret = new Microsoft.Xna.Framework.Graphics.Texture2D(gd, width, height, false, Microsoft.Xna.Framework.Graphics.SurfaceFormat.RgbEtc1);
			ret.SetData(0, null, bytes, 16, dataSize);
			
			return ret;
		}
		
		/// <summary>
		/// Returns true only after launching a matching Twitter activity; otherwise it asks the
		/// user asynchronously about installing the app and returns false before the answer
		/// arrives.
		/// </summary>
		public static bool tweet(string text, string imagePath)
		{
			Intent intent = new Intent(Intent.ActionSend);
			intent.PutExtra(Intent.ExtraText, text);
			if (imagePath != null && imagePath.Length > 0)
			{
				intent.PutExtra(Intent.ExtraStream, Android.Net.Uri.FromFile(new Java.IO.File(imagePath)));
				intent.SetType("image/jpeg");
			}
			else
			{
				intent.SetType("text/plain");
			}
			var pm = TordeNo.g.activity.PackageManager;
			var matches = pm.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);
			foreach (ResolveInfo info in matches)
			{
				if (info.ActivityInfo.PackageName.StartsWith("com.twitter.android"))
				{
					// An explicit class skips the system chooser.
					intent.SetClassName(info.ActivityInfo.PackageName, info.ActivityInfo.Name);
					TordeNo.g.activity.StartActivity(intent);
					return true;
				}
			}
			Tools.asyncMessageQuestion("Official twitter app", "The official twitter app is required in order to tweet. Download it?", "Yes", "No", installTwitterCallback);
			return false;
		}

		static void installTwitterCallback(bool installTwitter)
		{
			if (installTwitter)
			{
				Tools.openMarketplace("com.twitter.android");
			}
		}

		public static byte[] saveTextureAsJpeg(Microsoft.Xna.Framework.Graphics.Texture2D tex)
		{
			uint[] pixelData = new uint[tex.Width * tex.Height];
			int[] fixedPixelData = new int[tex.Width * tex.Height];
			
			tex.GetData(pixelData);
			for (int i = 0; i < tex.Width * tex.Height; i++)
			{
				uint c = pixelData[i];
				
				fixedPixelData[i] = 0;
				// Alpha is forced to 255 and the low three bytes stay in place: 0x80112233 becomes
				// 0xFF112233, dropping any transparency before encoding.
				fixedPixelData[i] |= 255 << 24;
				fixedPixelData[i] |= (((int)c >> 0) & 255);
				fixedPixelData[i] |= (((int)c >> 8) & 255) << 8;
				fixedPixelData[i] |= (((int)c >> 16) & 255) << 16;
			}
			Android.Graphics.Bitmap bmp = Android.Graphics.Bitmap.CreateBitmap(tex.Width, tex.Height, Android.Graphics.Bitmap.Config.Argb8888);
			Java.Nio.IntBuffer buf = Java.Nio.IntBuffer.Wrap(fixedPixelData);
			buf.Rewind();
			bmp.CopyPixelsFromBuffer(buf);
			MemoryStream ms = new MemoryStream();
			bmp.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 50, ms);
			var bytes = ms.ToArray();
			// The JPEG bytes were already copied out, so the bitmap's native memory is freed and
			// the large pixel arrays released before a forced collection.
			bmp.Recycle();
			bmp.Dispose();
			bmp = null;
			pixelData = null;
			fixedPixelData = null;
			buf.Dispose();
			buf = null;
			GC.Collect();
			return bytes;
		}
	}
}
