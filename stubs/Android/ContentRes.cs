// Stand-in for Android.Content.Res: the app's assets (files beside the program) and the screen configuration.
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace Android.Content.Res
{
	public class AssetManager
	{
		// Opens the file under the program's folder; a missing file throws.
		public Stream Open(string path)
		{
			return TitleContainer.OpenStream(path);
		}
	}

	public class Resources
	{
		public Configuration Configuration { get; } = new Configuration();
	}

	public class Configuration
	{
		// A phone-sized screen (480x800), not a tablet.
		public ScreenLayout ScreenLayout
		{
			get { return ScreenLayout.SizeNormal; }
		}
	}

	[Flags]
	public enum ScreenLayout
	{
		SizeNormal = 2,
		SizeLarge = 3,
		SizeXlarge = 4,
		SizeMask = 0x0F
	}
}
