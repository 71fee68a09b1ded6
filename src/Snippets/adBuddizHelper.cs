/*
 * Throttles ads by the game clock, with the period kept in milliseconds. Initializing caches ads
 * and makes one due at once, so the first maybeShowAd shows one. After that at most one ad appears
 * per period, and resetTimer pushes the next one a full period away. Nothing is shown once the
 * no-adverts purchase flag is set.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Com.Purplebrain.Adbuddiz.Sdk;

namespace Snippets
{
  static class AdBuddizHelper
  {
    static int nextAdTime;
    static int adPeriod;

    public static void initializeWithSeconds(Activity activity, float timeInSeconds) {
      adPeriod = (int)(timeInSeconds * 1000.0f);
      nextAdTime = TordeNo.g.tordeNoTime.totalMilis;
      AdBuddiz.CacheAds(activity);
    }

    public static void resetTimer() {
      nextAdTime = TordeNo.g.tordeNoTime.totalMilis + adPeriod;
    }

    static void showAd(Activity activity) {
      if (TordeNo.g.cfg.noAdvertsPurchased == true)
        return;

      AdBuddiz.ShowAd(activity);
    }

    /// <summary> Maybe shows an ad </summary>
    /// <remarks> Use AdBuddiz.CacheAds in Create and Update for start</remarks>
    public static void maybeShowAd() {
      Activity activity = TordeNo.g.activity;
      if (TordeNo.g.cfg.noAdvertsPurchased == true)
        return;

      if (TordeNo.g.tordeNoTime.totalMilis >= nextAdTime) {
        showAd(activity);
        nextAdTime = TordeNo.g.tordeNoTime.totalMilis + adPeriod;
      }
    }
  }
}
