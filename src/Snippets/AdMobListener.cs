/*
 * Forwards the Google Mobile Ads banner callbacks (loaded, failed to load, left the app) to the
 * owning AdMobManager, which keeps the resulting state.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Gms.Ads;
using Java.Lang;

namespace Snippets
{
	class AdMobListener : AdListener
	{
		AdMobManager owner;

		public AdMobListener(AdMobManager _owner)
		{
			owner = _owner;
		}

		public override void OnAdLoaded()
		{
			owner.OnAdLoaded();
		}

		public override void OnAdFailedToLoad(int errorCode)
		{
			owner.OnAdFailedToLoad(errorCode);
		}

		public override void OnAdLeftApplication()
		{
			owner.OnAdLeftApplication();
		}
	}
}
