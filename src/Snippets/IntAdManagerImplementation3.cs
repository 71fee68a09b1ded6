/*
 * Base for one interstitial provider. IntAdManagerBase calls startServingAds when it selects the
 * provider, fetchAd to load an ad, getFetchStatus every frame to decide what to do next, and
 * displayAd to show the ad. Subclasses either maintain fetchStatus and the shown-ad counters or
 * override getFetchStatus.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Util;
using Android.Gms.Ads;
using Android.Gms.Common;
using Android.Widget;
using Java.Security;
using Microsoft.Xna.Framework;

namespace Snippets
{
	abstract class IntAdManagerImplementation3
	{
		protected int maxShownAds = 99999999;
		/// <summary>
		/// Limits read by mustChangeProvider: by default a provider steps aside after one shown ad
		/// per run, and the lifetime limit is 99999999.
		/// </summary>
		protected int maxShownAdsPerRun = 1;

		protected FetchStatus fetchStatus;
		protected int shownAds = 0;
		protected int shownAdsThisRun = 0;
		protected int adFails = 0;
		protected int fetchingStart;

		protected IntAdManagerBase owner = null;

		public abstract string getManagerID();

		public abstract void setConfiguration(string key, string configuration);

		public abstract void startServingAds();
		public abstract void stopServingAds();

		public abstract void fetchAd(bool isExitAd = false);
		public abstract void displayAd(bool isExitAd = false);

		public void setOwner(IntAdManagerBase _owner)
		{
			owner = _owner;
		}

		public virtual void initializeAdvertSpace()
		{
		}

		/// <summary>
		/// Example: with fetchingStart 5000 and the clock at 45001, the difference is 40001, so
		/// NoAd is reported while the field itself still says Fetching.
		/// </summary>
		public virtual FetchStatus getFetchStatus()
		{
			if (fetchStatus == FetchStatus.Fetching)
			{
				// Must provide a method in case the fetch fails... after 40 seconds, let's give it up
				if (TordeNo.g.tordeNoTime.totalMilis - fetchingStart > 40000)
				{
					return FetchStatus.NoAd;
				}
			}
			return fetchStatus;
		}

		public bool mustChangeProvider()
		{
			// How many times per run will we show interstitial Ads of this type?
			if (shownAdsThisRun >= maxShownAdsPerRun)
			{
				return true;
			}

			// This ad likely doesn't work
			if (shownAds >= maxShownAds)
			{
				return true;
			}

			return false;
		}
	}
}
