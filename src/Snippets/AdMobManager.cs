/*
 * Shows a Google Mobile Ads banner as one provider in the banner rotation driven by
 * AdvertManager3Base. The AdView is built on the first startServingAds, and not at all on a
 * PowerVR GPU when disabling is requested. Each start sends a new ad request and attaches the view
 * at the top-left of the activity's layout; the rect argument is not used for placement. Listener
 * callbacks set servingAd or noAdServed, and update turns those flags into the owner's keep-going
 * signal. stopServingAds only detaches the view, which is reused on the next start.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Util;
using Android.Gms.Ads;
using Android.Gms.Common;
using Android.Widget;
using Java.Security;
using System.Security.Cryptography;
using Microsoft.Xna.Framework;

namespace Snippets
{
	class AdMobManager : AdvertManagerImplementation3
	{
		AdView adView;
		bool noAdServed;
		bool servingAd;
		int startServingTime;
		int startRequestTime;
		string adUnitID;
		bool disableOnPowerVR;
		AdSize _adSize;

		/// <summary>
		/// PowerVR disabling is on by default.
		/// </summary>
		public AdMobManager(string _adUnitID, AdSize adSize, bool _disableOnPowerVR = true)
		{
			adUnitID = _adUnitID;
			disableOnPowerVR = _disableOnPowerVR;
			_adSize = adSize;
		}

		public override void initializeAdvertSpace()
		{
		}

		private void init(string adUnit, AdSize adSize)
		{
			adView = new AdView(TordeNo.g.activity);
			adView.SetBackgroundColor(Android.Graphics.Color.Transparent);
			adView.SetLayerType(LayerType.Software, null);
			adView.AdUnitId = adUnit;
			adView.AdSize = _adSize;
			adView.AdListener = new AdMobListener(this);
		}

		public void OnAdLoaded()
		{
			startServingTime = TordeNo.g.tordeNoTime.totalMilis;
			servingAd = true;
		}

		public void OnAdFailedToLoad(int errorCode)
		{
			noAdServed = true;
		}

		public void OnAdLeftApplication()
		{
		}

		public override string getManagerID()
		{
			return "g";
		}

		public override void setConfiguration(string key, string configuration)
		{
			// The key is ignored; the string becomes the ad unit ID, which only init reads when
			// the view is first built.
			adUnitID = configuration;
		}

		private RelativeLayout.LayoutParams getLayoutParams(LayoutRules vertical, LayoutRules horizontal)
		{
			RelativeLayout.LayoutParams lp = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
			lp.AddRule(vertical);
			lp.AddRule(horizontal);
			return lp;
		}

		public override void startServingAds(Rectangle rect)
		{
			bool isPowerVR = false;
			if (adView == null)
			{
				string gpuName = PlatformInfo.getGPU();
				if (gpuName.ToLower().Contains("powervr"))
				{
					isPowerVR = true;
				}
				if (isPowerVR && disableOnPowerVR)
				{
					return;
				}
				init(adUnitID, _adSize);
			}
			requestAdvert();

			RelativeLayout.LayoutParams lp = getLayoutParams(LayoutRules.AlignParentTop, LayoutRules.AlignParentLeft);

			TordeNo.g.activity.getLayout().AddView(adView, lp);
			// The flags are reset after the request is sent and the view is attached, so each turn
			// starts in the "still loading" state.
			noAdServed = false;
			servingAd = false;

			startRequestTime = TordeNo.g.tordeNoTime.totalMilis;
		}

		private void requestAdvert()
		{
			AdRequest request = new AdRequest.Builder()
			 .AddTestDevice(AdRequest.DeviceIdEmulator)
			 .Build();
			adView.LoadAd(request);
		}

		public override void stopServingAds()
		{
			if (adView == null)
			{
				return;
			}

			// Detach and hide the adview...
			FrameLayout main_layout = TordeNo.g.activity.getLayout();
			if ((main_layout != null) && (adView != null))
			{
				main_layout.RemoveView(adView);
			}
		}

		public override bool update()
		{
			if (adView == null)
			{
				return false;
			}

			if (noAdServed)
			{
				return false;
			}

			if (!servingAd)
			{
				// Example: a request at 10000 ms with no OnAdLoaded by 70001 ms gives 60.001
				// seconds, so update returns false and the owner moves on. Once an ad has loaded,
				// no time limit applies here.
				if (owner.secondsElapsedSince(startRequestTime) > 60.0f)
				{
					return false;
				}
			}
			return true;
		}

		public override void draw()
		{
		}
	}
}
