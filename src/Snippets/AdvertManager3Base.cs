/*
 * Runs a rotating sequence of banner providers. Providers register as AdvertManagerImplementation3
 * objects, each matched by a single-character ID. A KML configuration string supplies adOrder, a
 * comma-separated list of those IDs, plus settings for each provider. update is called every
 * frame: it applies pending configuration, starts the next provider in order, and asks the current
 * one whether it is still serving, moving on when it says no. After the last entry it pauses ten
 * seconds before starting over, and every call into a provider swallows exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Cocos2D;
using TordeNo;

namespace Snippets
{
  /// <summary>
  /// Contract for one banner provider: update returns true while the provider should stay current
  /// and false when the owner should switch. startServingAds receives the rectangle set through
  /// setAdvertPosition.
  /// </summary>
  abstract class AdvertManagerImplementation3
  {
    protected AdvertManager3Base owner;

    public abstract string getManagerID();
    public abstract void setConfiguration(string key, string configuration);

    public abstract bool update();
    public abstract void draw();
    public abstract void startServingAds(Rectangle rect);
    public abstract void stopServingAds();

    public void setOwner(AdvertManager3Base _owner)
    {
      owner = _owner;
    }

    public virtual void initializeAdvertSpace()
    {
    }
  }

  abstract class AdvertManager3Base
  {
    Microsoft.Xna.Framework.Rectangle advertRectangle;

    string setupAdvertString;
    AdvertManagerConfiguration cfg;

    List<AdvertManagerImplementation3> advertTypeList = new List<AdvertManagerImplementation3>();
    AdvertManagerImplementation3 currentAdvertManager;
    string[] advertOrder;
    int currentAdvertIndex;

    /// <summary>
    /// Set when the order has run out; update then waits until 10000 ms past pendingStartTime
    /// before rotating again.
    /// </summary>
    bool pendingRequest;
    int pendingStartTime;

    bool initializedAds;

    public event EventHandler<AdvertProviderChangedEventArgs> OnAdvertProviderChanged;

    System.Text.StringBuilder debugStr;

    protected AdvertManager3Base(AdvertManagerConfiguration _cfg)
    {
      cfg = _cfg;
      advertOrder = null;
      currentAdvertManager = null;
      currentAdvertIndex = -1;

      debugStr = new System.Text.StringBuilder(32);
    }

    /// <summary>
    /// Uses the game clock in milliseconds; for example, a start of 5000 and a current time of
    /// 65500 give 60.5 seconds.
    /// </summary>
    public float secondsElapsedSince(int startTimeMilis)
    {
      return (TordeNo.g.tordeNoTime.totalMilis - startTimeMilis) / 1000.0f;
    }

    public void setAdvertPosition(Microsoft.Xna.Framework.Rectangle rect)
    {
      advertRectangle = rect;
    }

    public void clearManagers()
    {
      stopCurrentManager();
      showAdvertContainer(false);
      currentAdvertManager = null;
    }

    public virtual void showAdvertContainer(bool show)
    {
    }

    public void registerAdvertType(AdvertManagerImplementation3 adMan)
    {
      advertTypeList.Add(adMan);
      adMan.setOwner(this);
    }

    /// <summary>
    /// With the default Delayed action the string is only stored. update applies it when no order
    /// is loaded yet or when the current provider finishes. The immediate option parses it now and
    /// lets every provider prepare its space.
    /// </summary>
    public void setAdvertConfiguration(string advertString, SetAdConf action = SetAdConf.Delayed)
    {
      setupAdvertString = advertString;
      if (action == SetAdConf.SetConfigurationImmediately)
      {
        processCurrentAdvertConfiguration();
        initializeAdvertSpaces();
        initializedAds = true;
      }
    }

    private void initializeAdvertSpaces()
    {
      foreach (AdvertManagerImplementation3 adMan in advertTypeList)
      {
        adMan.initializeAdvertSpace();
      }
    }

    private void passConfigurationToRegisteredAdvertManager(string managerID, string key, string config)
    {
      foreach (AdvertManagerImplementation3 adMan in advertTypeList)
      {
        if (adMan.getManagerID() == managerID)
        {
          adMan.setConfiguration(key, config);
          break;
        }
      }
    }

    /// <summary>
    /// Consumes setupAdvertString once: the field is cleared before parsing, so later calls do
    /// nothing until a new string is set. The current provider is stopped first, and resetting the
    /// index makes the new order start from its first entry.
    /// </summary>
    protected void processCurrentAdvertConfiguration()
    {
      KMLReader reader = new KMLReader();

      if (setupAdvertString == null)
      {
        return;
      }

      string advertConfig = setupAdvertString;
      cfg.setAdvertString(advertConfig);

      setupAdvertString = null;

      // Replace all Advert Managers...
      clearManagers();

      reader.setInputStream(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(advertConfig)));
      while (true)
      {
        string str;
        KMLReaderStatus readStatus = reader.readHeader(out str);

        if (readStatus != KMLReaderStatus.OK)
        {
          break;
        }

        switch (str)
        {
          case "adOrder":
            string orderString = reader.readString();
            advertOrder = orderString.Split(new char[] { ',' });
            break;
          default:
            // A header such as ad6 sends its string to the provider whose ID is the single
            // character after "ad", here 6. A bare "ad" and any other header are skipped.
            if(str.StartsWith("ad") && (str.Length > 2))
            {
              // Provider
              string num = str.Substring(2, 1);
              string configuration = reader.readString();
              passConfigurationToRegisteredAdvertManager(num, str, configuration);
            }
            else
            {
              reader.skip();
            }
            break;
        }
      }

      currentAdvertIndex = -1;
      currentAdvertManager = null;
    }

    protected int getManagerIndex(string managerID)
    {
      for (int i = 0; i < advertTypeList.Count(); i++)
      {
        if (advertTypeList[i].getManagerID() == managerID)
        {
          return i;
        }
      }
      return -1;
    }

    private string getCurrentAdvertManagerID()
    {
      if (currentAdvertManager == null)
      {
        return "";
      }
      return currentAdvertManager.getManagerID();
    }

    /// <summary>
    /// If startServingAds throws, the exception is swallowed: the change event is not raised, but
    /// the provider stays current.
    /// </summary>
    protected void startCurrentManager()
    {
      if (currentAdvertManager == null)
      {
        return;
      }

      try
      {
        currentAdvertManager.startServingAds(advertRectangle);

        if (OnAdvertProviderChanged != null)
          OnAdvertProviderChanged(this, new AdvertProviderChangedEventArgs(getCurrentAdvertManagerID()));
      }
      catch
      {
      }
    }

    protected void stopCurrentManager()
    {
      if (currentAdvertManager == null)
      {
        return;
      }

      try
      {
        currentAdvertManager.stopServingAds();
      }
      catch
      {
      }
    }

    protected bool updateCurrentManager()
    {
      if (currentAdvertManager == null)
      {
        return false;
      }

      try
      {
        return currentAdvertManager.update();
      }
      catch
      {
      }
      return false;
    }

    protected void drawCurrentManager()
    {
      if (currentAdvertManager == null)
      {
        return;
      }

      try
      {
        currentAdvertManager.draw();
      }
      catch
      {
      }
    }

    /// <summary>
    /// Without a loaded order, this only tries to apply pending configuration. noAdverts stops and
    /// clears any current provider. Otherwise it waits out a pending pause, picks a provider if
    /// none is current, lets the current one update, and rotates when it reports false.
    /// </summary>
    public void update(TordeNoTime kgt, bool noAdverts = false)
    {
      if ((advertOrder == null) || (advertOrder.Count<string>() <= 0))
      {
        processCurrentAdvertConfiguration();
        return;
      }

      if (noAdverts)
      {
        if (currentAdvertManager != null)
        {
          clearManagers();
        }

        return;
      }

      try
      {
        if (pendingRequest)
        {
          int timeElapsed = kgt.totalMilis - pendingStartTime;
          // Once ten seconds have passed, startCurrentManager does nothing because no provider is
          // current, so the step below selects the first provider in the order again.
          if (timeElapsed > 10000)
          {
            pendingRequest = false;
            startCurrentManager();
          }
          else
          {
            return;
          }
        }

        if (currentAdvertManager == null && advertTypeList.Count > 0)
        {
          currentAdvertManager = getNextValidManager();
          startCurrentManager();
        }

        bool managerFinished = !updateCurrentManager();
        if (managerFinished)
        {
          stopCurrentManager();
          // Applies any configuration set since the last rotation; if one was pending, the index
          // reset makes selection restart at the new order's first entry.
          processCurrentAdvertConfiguration();
          currentAdvertManager = getNextValidManager();
          if (currentAdvertManager == null)
          {
            pendingRequest = true;
            pendingStartTime = kgt.totalMilis;
          }
          else
          {
            startCurrentManager();
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Advances currentAdvertIndex past IDs that have no registered provider. Example: order g,x,6
    /// with g and 6 registered and index -1. The first call returns g (index 0). The next skips x
    /// and returns 6 (index 2). The next reaches 3, resets to -1 and returns null, which starts the
    /// ten-second pause.
    /// </summary>
    private AdvertManagerImplementation3 getNextValidManager()
    {
      for (int i = 0; i < advertOrder.Count<string>(); i++)
      {
        currentAdvertIndex++;
        if (currentAdvertIndex >= advertOrder.Count<string>())
        {
          currentAdvertIndex = -1;
          return null;
        }
        int pos = getManagerIndex(advertOrder[currentAdvertIndex]);
        if (pos != -1)
        {
          return advertTypeList[pos];
        }
      }

      return null;
    }

    public void draw(TordeNoTime gt, bool noAdverts)
    {
      if (noAdverts)
      {
        return;
      }

      if (currentAdvertManager != null)
      {
        drawCurrentManager();
      }
    }

  }
}
