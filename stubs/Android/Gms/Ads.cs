// Stand-in for Google Mobile Ads (Android.Gms.Ads, AdMob): no ad ever loads. Each LoadAd reports
// OnAdFailedToLoad once, a few seconds later on a thread-pool thread, as a network answering "no fill" would.
using System.Threading.Tasks;
using Android.Content;

namespace Android.Gms.Ads
{
	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize();
		public static readonly AdSize FullBanner = new AdSize();
		public static readonly AdSize Leaderboard = new AdSize();
	}

	public class AdRequest
	{
		public static readonly string DeviceIdEmulator = "emulator";

		public class Builder
		{
			public Builder AddTestDevice(string deviceId)
			{
				return this;
			}

			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdListener
	{
		public virtual void OnAdLoaded()
		{
		}

		public virtual void OnAdFailedToLoad(int errorCode)
		{
		}

		public virtual void OnAdLeftApplication()
		{
		}
	}

	public class AdView : Android.Views.View
	{
		// The error code for "no ad to show"; the delay is a network round trip.
		const int errorCodeNoFill = 3;
		const int requestMilis = 3000;

		public string AdUnitId { get; set; }
		public AdSize AdSize { get; set; }
		public AdListener AdListener { get; set; }

		public AdView(Context context) : base(context)
		{
		}

		public void LoadAd(AdRequest request)
		{
			AdListener listener = AdListener;
			Task.Delay(requestMilis).ContinueWith(t => listener.OnAdFailedToLoad(errorCodeNoFill));
		}
	}
}

namespace Android.Gms.Common
{
}

namespace Android.Gms.Games
{
}
