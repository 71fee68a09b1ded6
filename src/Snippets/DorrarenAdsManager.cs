/*
 * Serves house banner ads fetched over HTTP as one provider in the banner rotation. Each
 * startServingAds sends an asynchronous request carrying the app ID, a hashed user ID, a running
 * request count and the country; the KML reply names an ad id, an image URL and a link. The image
 * bytes come from a local cache file, or are downloaded and then cached. draw hands the bytes to
 * the UI thread to become a texture before drawing it into the rectangle given at start. update
 * keeps the provider current until an error, a stop, or 60 seconds after serving, and turns taps
 * on the ad into a browser visit.
 */
using System;
using System.Linq;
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
using Microsoft.Xna.Framework.Graphics;
using Cocos2D;
using Microsoft.Xna.Framework.Input.Touch;
using TordeNo;

namespace Snippets
{
  class DorrarenAdsManager : AdvertManagerImplementation3
  {
    Rectangle adRect;

    bool noAdServed;
    bool stoppedServingAds;
    bool servingAd;
    /// <summary>
    /// Shared by all instances; each request sends the current value and then increments it, so the
    /// first request carries 0.
    /// </summary>
    static int advertRetrievedCount = 0;

    string cacheFileName;
    Texture2D advertImage;
    byte[] rawDataToBeLoaded;

    string appID = "";
    string userHash = "noHash";
    string country = "";
    string AdUrl;
    int startServingTime;

    public DorrarenAdsManager(string _appID, string _country)
    {
      appID = _appID;
      country = _country;

      try
      {
        // userHash becomes the SHA-1 of the anonymous user ID in uppercase hex, two characters per
        // byte ("X2"; byte 0x0A adds "0A"), 40 in all. If hashing throws before the loop, it keeps
        // "noHash".
        SHA1Managed sha1 = new SHA1Managed();
        byte[] hashresult = sha1.ComputeHash(cpp.stringToBytes(TordeNo.g.anonymousUserId));
        userHash = "";
        for (int i = 0; i < hashresult.Length; i++)
        {
          userHash += String.Format("{0,2:X}", hashresult[i].ToString("X2"));
        }
      }
      catch (System.Exception)
      {
      }

    }

    public override void initializeAdvertSpace()
    {
    }

    public override string getManagerID()
    {
      return "6";
    }

    public override void setConfiguration(string key, string configuration)
    {
    }

    /// <summary>
    /// Callbacks that arrive after stopServingAds do not mark the ad as served.
    /// </summary>
    private void OnAdServed(object sender, EventArgs e)
    {
      if (stoppedServingAds)
      {
        return;
      }

      startServingTime = TordeNo.g.tordeNoTime.totalMilis;
      servingAd = true;
    }

    /// <summary>
    /// A tap on the ad sets the game's pause mode before the browser is opened.
    /// </summary>
    private void OnAdClicked(object sender, EventArgs e)
    {
      if (stoppedServingAds)
      {
        return;
      }

      TordeNo.g.pauseMode = true;
    }

    private void OnAdError(object sender, EventArgs e)
    {
      noAdServed = true;
      advertImage = null;
    }

    /// <summary>
    /// Resets the turn's flags and fires the request; the rectangle is kept for drawing and for the
    /// tap test.
    /// </summary>
    public override void startServingAds(Rectangle rect)
    {
      adRect = rect;
      noAdServed = false;
      stoppedServingAds = false;
      servingAd = false;
      retrieveDorrarenAdsResponse();
    }

    /// <summary>
    /// Drops the texture; the flag makes update return false and stops drawing and click handling.
    /// </summary>
    public override void stopServingAds()
    {
      stoppedServingAds = true;
      advertImage = null;
    }

    // Checking touch event when I touch the ad...
    private void checkClick()
    {
      if (advertImage == null)
      {
        return;
      }
      if (AdUrl == "")
      {
        return;
      }
      foreach (GestureSample gs in GestureManager.gestureList)
      {
        if (gs.GestureType == GestureType.Tap)
        {
          Vector2 position = gs.Position;

          if (((position.X >= adRect.X) && (position.X < (adRect.X + adRect.Width))) &&
          ((position.Y >= adRect.Y) && (position.Y < (adRect.Y + adRect.Height))))
          {
            OnAdClicked(this, null);
            Tools.openBrowser(AdUrl);
          }
        }
      }
    }

    /// <summary>
    /// Returning false ends this provider's turn in AdvertManager3Base. While no ad has been served
    /// yet, only an error or a stop ends the turn.
    /// </summary>
    public override bool update()
    {
      if (noAdServed)
      {
        return false;
      }

      if (stoppedServingAds)
      {
        return false;
      }

      if (servingAd)
      {
        if (owner.secondsElapsedSince(startServingTime) > 60.0f)
        {
          servingAd = false;
          return false;
        }
      }

      checkClick();

      return true;
    }

    /// <summary>
    /// The pending bytes are taken once and the field cleared before the load is queued on the UI
    /// thread, so the same bytes are never queued twice. Nothing is drawn until a later frame finds
    /// advertImage set.
    /// </summary>
    public override void draw()
    {
      // Any pending texture to be loaded?
      if (advertImage == null)
      {
        if (rawDataToBeLoaded != null)
        {
          var tmpRawDataToBeLoaded = rawDataToBeLoaded;
          rawDataToBeLoaded = null;
          ThreadTools.runInUIThread(() =>
          {
            // Load Image
            advertImage = Tools.safeLoadFromStream(new System.IO.MemoryStream(tmpRawDataToBeLoaded));
          }
              );
        }
        return;
      }

      if (stoppedServingAds)
      {
        return;
      }

      try
      {
        TordeNo.g.spriteBatch.Draw(advertImage, adRect, Microsoft.Xna.Framework.Color.White);
      }
      catch
      {
      }
    }

    private void retrieveDorrarenAdsResponse()
    {
      Uri uri = new Uri(GoogleTracker.serverAddress(String.Format("http://online.example/ads/dorrarenAds/requestAdAndroid.php?aid={0}&v=0&dsha={1}&cnt={2}&co={3}&random={4}",
          appID, userHash, advertRetrievedCount++, country, cpp.rand())));

      DorrarenTTPClient client = new DorrarenTTPClient();
      client.GETAsync(uri.AbsoluteUri, new Action<byte[], Exception>(receiveURLData));
    }

    /// <summary>
    /// Any exception while parsing or handling the cache is logged and reported as an ad error, so
    /// update ends the turn.
    /// </summary>
    private void receiveURLData(byte[] webData, Exception e)
    {
      try
      {
        receiveURLDataWithoutErrorHandling(webData, e);
      }
      catch (Exception ex)
      {
        TordeNo.Networking.NetSend.debugLog(-1, "receive URL data error: " + CrashReportHelper.getStackTrace(ex),
                          "DEBUG_LOG");
        OnAdError(this, new EventArgs());
      }
    }

    private void receiveURLDataWithoutErrorHandling(byte[] webData, Exception e)
    {
      // ERROR...
      if (webData == null)
      {
        OnAdError(this, new EventArgs());
        return;
      }

      KMLTree tree;

      tree = KMLTree.createKMLTree(webData);
      if (tree == null)
      {
        OnAdError(this, new EventArgs());
        return;
      }
      int id = tree.getInt("id", -1);
      string imgUrl = tree.getString("img", "");
      string linkUrl = tree.getString("link", "");

      // Did we get expected data given?
      if ((id == -1) || (imgUrl == "") || (linkUrl == ""))
      {
        OnAdError(this, new EventArgs());
        return;
      }

      // The cache name pads the ad id to four digits; for example, id 37 gives kakad_0037.bin.
      cacheFileName = String.Format("kakad_{0:0000}.bin", id);

      // Check cache... 
      System.IO.MemoryStream fin = FileIO.readLocalFile(cacheFileName);
      // On a cache hit the ad is served at once from the stored bytes, with no image download.
      if (fin != null)
      {
        rawDataToBeLoaded = fin.ToArray();
        AdUrl = linkUrl;
        OnAdServed(this, new EventArgs());
        return;
      }

      DorrarenTTPClient client = new DorrarenTTPClient();
      string fileName = cacheFileName;
      // fileName is copied to a local, so this callback writes under this request's name even if a
      // later reply changes cacheFileName.
      client.GETAsync(imgUrl, (data, ex) => imageReceiveCallback(data, ex, fileName));

      AdUrl = linkUrl;
    }

    /// <summary>
    /// The bytes are handed to draw and the ad is marked served before the cache write. If the
    /// write throws, OnAdError sets noAdServed, so update ends the turn.
    /// </summary>
    private void imageReceiveCallback(byte[] data, Exception e, string fileName)
    {
      if ((data == null) || (data.Length == 0))
      {
        OnAdError(e, new EventArgs());
        return;
      }
      try
      {
        rawDataToBeLoaded = data;
        OnAdServed(null, new EventArgs());
        // Cache data....
        System.IO.MemoryStream stream = new System.IO.MemoryStream(data);
        FileIO.writeLocalFile(fileName, stream);
      }
      catch (System.Exception ex)
      {
        OnAdError(ex, new EventArgs());
      }
    }
  }
}
