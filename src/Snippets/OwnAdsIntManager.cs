/*
 * Interstitial provider for the game's own ads. fetchAd takes an ad from the ownAds store
 * synchronously, and displayAd opens a renderer for it. The renderer's Dismiss event marks the ad
 * Dismissed, frees its image and counts the showing toward the limits checked by
 * mustChangeProvider.
 */
using Android.Graphics;
using TordeNo;

namespace Snippets
{
	class OwnAdsIntManager : IntAdManagerImplementation3
	{
		AdElement fetchedAd;

		public override string getManagerID()
		{
			return "6";
		}

		public override void startServingAds()
		{
		}

		public override void stopServingAds()
		{
		}

		public override void setConfiguration(string key, string configuration)
		{
		}

		/// <summary>
		/// Unloads the previous ad's image before taking the next one. Fetching never outlasts this
		/// call, because the store answers at once with an ad or null.
		/// </summary>
		public override void fetchAd(bool isExitAd = false)
		{
			fetchStatus = FetchStatus.Fetching;
			if (fetchedAd != null)
			{
				fetchedAd.unloadImage();
				fetchedAd = null;
			}

			fetchedAd = TordeNo.g.ownAds.getBannerAd(isExitAd);
			if (fetchedAd == null)
			{
				fetchStatus = FetchStatus.NoAd;
				return;
			}

			fetchStatus = FetchStatus.Fetched;
		}

		public override void displayAd(bool isExitAd = false)
		{
			if (fetchedAd == null)
			{
				return;
			}

			TordeNo.OwnAdsRenderer render = TordeNo.OwnAdsRenderer.startDisplayAd(fetchedAd, isExitAd);
			render.Dismiss += OnDismissing;
		}

		void OnDismissing(OwnAdsControlHelper sender)
		{
			// The handler removes itself, so each renderer's dismissal is counted once.
			sender.Dismiss -= OnDismissing;

			fetchStatus = FetchStatus.Dismissed;
			if (fetchedAd != null)
			{
				fetchedAd.unloadImage();
				fetchedAd = null;
			}

			shownAds++;
			shownAdsThisRun++;
		}
	}
}
