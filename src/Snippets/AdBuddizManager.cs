/*
 * Adapts the AdBuddiz interstitial SDK to IntAdManagerImplementation3. The constructor registers a
 * nested delegate and asks the SDK to cache ads. The SDK's callbacks then set advertReady and
 * advertFailed, and getFetchStatus turns those two flags into a status. fetchAd does nothing,
 * because caching runs on the SDK's side. displayAd records whether this is the exit ad, so that
 * when the SDK hides the ad the delegate can end the main state machine.
 */
using System;
using Android.Graphics;
using Android.Widget;
using Com.Purplebrain.Adbuddiz.Sdk;

namespace Snippets
{
	class AdBuddizManager : IntAdManagerImplementation3
	{
		private bool advertReady;
		private bool advertFailed;
		private bool isExitAd;

		public AdBuddizManager() : base()
		{
			advertReady = false;

			AdBuddiz.Delegate = new AdBuddizCallbackClass(this);
			AdBuddiz.CacheAds(TordeNo.g.activity);

			// Raises the per-run cap checked by mustChangeProvider from the base default of 1 to
			// 20.
			maxShownAdsPerRun = 20;
		}

		public override void startServingAds()
		{
			shownAdsThisRun = 0;
			isExitAd = false;
		}

		public override void stopServingAds()
		{
		}

		public override string getManagerID()
		{
			return "b";
		}

		public override void setConfiguration(string key, string configuration)
		{
		}

		public override void fetchAd(bool isExitAd = false)
		{
		}

		public override void displayAd(bool isExitAd = false)
		{
			this.isExitAd = isExitAd;

			AdBuddiz.ShowAd(TordeNo.g.activity);
		}

		/// <summary>
		/// Replaces the base timeout logic: the status comes only from the delegate flags, and
		/// ready wins over failed.
		/// </summary>
		public override FetchStatus getFetchStatus()
		{
			if (advertReady)
			{
				return FetchStatus.Fetched;
			}
			if (advertFailed)
			{
				return FetchStatus.NoAd;
			}

			return FetchStatus.Fetching;
		}

		class AdBuddizCallbackClass : Java.Lang.Object, IAdBuddizDelegate
		{
			private AdBuddizManager manager;

			public AdBuddizCallbackClass(AdBuddizManager manager)
			{
				this.manager = manager;
			}

			public void DidCacheAd()
			{
				manager.advertReady = true;
				manager.advertFailed = false;
			}
			public void DidClick()
			{
			}
			public void DidFailToShowAd(AdBuddizError p0)
			{
				manager.adFails++;
				manager.advertFailed = true;
			}
			public void DidHideAd()
			{
				// Only an ad shown with isExitAd set leads to the exit call once it closes.
				if (manager.isExitAd)
				{
					TordeNo.g.mainFSM.Exit();
				}
			}
			public void DidShowAd()
			{
				manager.advertReady = false;
				manager.advertFailed = false;
			}
		}
	}
}
