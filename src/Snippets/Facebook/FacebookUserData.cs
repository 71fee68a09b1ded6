/*
 * Holds one Facebook user's name, id and score together with the loading state of their profile
 * picture, from a requested stream to a finished texture.
 */
using System.IO;
using Android.App;
using Android.Util;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using TordeNo;
using Android.Graphics;
using Java.Lang;
using Xamarin;
using Snippets;
using Xamarin.FacebookBinding;
using Xamarin.FacebookBinding.Model;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets
{
	namespace Facebook
	{
		class FacebookFriendData
		{
		}

		public class FacebookUserData
		{
			public string name;
			public string id;
			public long score;
			public bool streamRequested;
			public MemoryStream imageStream;
			public Texture2D tex;
			public bool loadingImageFromStream;

			/// <summary>
			/// Resets every picture field to its starting value: not requested, no stream, no
			/// texture, not loading.
			/// </summary>
			public void invalidatePhoto()
			{
				streamRequested = false;
				imageStream = null;
				tex = null;
				loadingImageFromStream = false;
			}
		}
	}
}
