// Stand-in for the AdBuddiz interstitial SDK (Com.Purplebrain.Adbuddiz.Sdk) and the Giftiz rewards SDK
// (Com.Purplebrain.Giftiz.Sdk). AdBuddiz never has an ad: caching ends, a few seconds later on a thread-pool
// thread, in DidFailToShowAd. Giftiz keeps its button invisible and prints a completed mission.
using System.Threading.Tasks;
using Android.App;

namespace Com.Purplebrain.Adbuddiz.Sdk
{
	public enum AdBuddizError
	{
		NoAdAvailable
	}

	public interface IAdBuddizDelegate
	{
		void DidCacheAd();
		void DidClick();
		void DidFailToShowAd(AdBuddizError error);
		void DidHideAd();
		void DidShowAd();
	}

	public static class AdBuddiz
	{
		// The delay is a network round trip.
		const int cacheMilis = 3000;

		public static IAdBuddizDelegate Delegate { get; set; }

		public static void CacheAds(Activity activity)
		{
			IAdBuddizDelegate d = Delegate;
			Task.Delay(cacheMilis).ContinueWith(t => d.DidFailToShowAd(AdBuddizError.NoAdAvailable));
		}

		public static void ShowAd(Activity activity)
		{
			Delegate.DidFailToShowAd(AdBuddizError.NoAdAvailable);
		}
	}
}

namespace Com.Purplebrain.Giftiz.Sdk
{
	public static class GiftizSDK
	{
		public static void OnResumeMainActivity(Activity activity)
		{
		}

		public static void OnPauseMainActivity(Activity activity)
		{
		}

		public static void MissionComplete(Activity activity)
		{
			System.Console.WriteLine("giftiz: mission complete");
		}

		public static class Inner
		{
			public enum GiftizButtonStatus
			{
				ButtonInvisible = 0,
				ButtonNaked,
				ButtonBadge,
				ButtonWarning
			}

			public static void ButtonClicked(Activity activity)
			{
			}

			public static GiftizButtonStatus GetButtonStatus(Activity activity)
			{
				return GiftizButtonStatus.ButtonInvisible;
			}
		}
	}
}
