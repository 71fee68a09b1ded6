/*
 * Chooses and drives the interstitial provider. Providers register as IntAdManagerImplementation3
 * objects, and a KML string gives intOrder (the comma-separated provider IDs), time (the minimum
 * number of seconds between shown ads) and settings for each provider. update walks the order
 * cyclically, starts the chosen provider and fetches an ad, then reacts to its fetch status.
 * displayAd and maybeDisplayAd show the current provider's ad when it is fetched, and otherwise
 * fall back to the registered OwnAdsIntManager. Nothing is shown once the no-adverts purchase is
 * recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Cocos2D;
using TordeNo;
using System.IO;

namespace Snippets
{
	abstract class IntAdManagerBase
	{
		string setupAdvertString;

		AdvertManagerConfiguration cfg;

		List<IntAdManagerImplementation3> advertTypeList = new List<IntAdManagerImplementation3>();

		string[] advertOrder;
		int currentAdvertIndex;
		IntAdManagerImplementation3 currentAdvertManager;

		int secondsBetweenAds = 120;
		/// <summary>
		/// Starts far in the past, so the first maybeDisplayAd is not held back by
		/// secondsBetweenAds.
		/// </summary>
		int lastDisplayTime = -99999999;

		/// <summary>
		/// The own-ads provider, remembered at registration; it is the fallback whenever the
		/// current provider has nothing fetched.
		/// </summary>
		OwnAdsIntManager ownAdsIntManager;

		protected IntAdManagerBase(AdvertManagerConfiguration _cfg)
		{
			cfg = _cfg;
			advertOrder = null;
			currentAdvertManager = null;
			currentAdvertIndex = -1;
		}

		public void clearManagers()
		{
			stopCurrentManager();
			currentAdvertManager = null;
		}

		public void registerAdvertType(IntAdManagerImplementation3 adMan)
		{
			advertTypeList.Add(adMan);
			adMan.setOwner(this);
			if (adMan is OwnAdsIntManager)
			{
				ownAdsIntManager = adMan as OwnAdsIntManager;
			}
		}

		public void setTimeBetweenAds(int timeInSeconds)
		{
			secondsBetweenAds = timeInSeconds;
		}

		/// <summary>
		/// Unlike the banner manager, the string is parsed at once, and every provider then
		/// prepares its space.
		/// </summary>
		public void setAdvertConfiguration(string advertString)
		{
			setupAdvertString = advertString;
			processCurrentAdvertConfiguration();

			initializeAdvertSpaces();
		}

		private void initializeAdvertSpaces()
		{
			foreach (IntAdManagerImplementation3 adMan in advertTypeList)
			{
				adMan.initializeAdvertSpace();
			}
		}

		private void passConfigurationToRegisteredAdvertManager(string managerID, string key, string config)
		{
			foreach (IntAdManagerImplementation3 adMan in advertTypeList)
			{
				if (adMan.getManagerID() == managerID)
				{
					adMan.setConfiguration(key, config);
					break;
				}
			}
		}

		/// <summary>
		/// Parses the string once and clears it. A header such as int4 passes its string to the
		/// provider with ID 4. The index reset makes the next pick start from the first entry.
		/// </summary>
		protected void processCurrentAdvertConfiguration()
		{
			if (setupAdvertString == null)
			{
				return;
			}

			string advertConfig = setupAdvertString;
			cfg.setAdvertString(advertConfig);

			setupAdvertString = null;

			// Replace all Advert Managers...
			clearManagers();

			KMLReader reader = new KMLReader();
			reader.setInputStream(new MemoryStream(Encoding.UTF8.GetBytes(advertConfig)));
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
					case "time":
						secondsBetweenAds = reader.readInteger();
						break;
					case "intOrder":
						string orderString = reader.readString();
						advertOrder = orderString.Split(new char[] { ',' });
						break;
					default:
						if (str.StartsWith("int") && (str.Length > 3))
						{
							// Provider
							string num = str.Substring(3, 1);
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

		protected void startCurrentManager()
		{
			if (currentAdvertManager == null)
			{
				return;
			}

			try
			{
				currentAdvertManager.startServingAds();
				// Fetches right after starting, unless the provider already reports Fetching or
				// Fetched.
				fetchAd();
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

		private void fetchAd()
		{
			if (currentAdvertManager == null)
			{
				return;
			}

			if ((currentAdvertManager.getFetchStatus() == FetchStatus.Fetching) || (currentAdvertManager.getFetchStatus() == FetchStatus.Fetched))
			{
				return;
			}

			currentAdvertManager.fetchAd();
		}

		/// <summary>
		/// Also fetches for the own-ads provider when it has nothing fetched, so the answer can
		/// become true within this same call.
		/// </summary>
		public bool isAdAvailable()
		{
			if (TordeNo.g.cfg.noAdvertsPurchased)
			{
				return false;
			}

			// Current is ok
			if (currentAdvertManager != null)
			{
				if (currentAdvertManager.getFetchStatus() == FetchStatus.Fetched)
				{
					return true;
				}
			}

			// Our Own Ad might be available...
			if (ownAdsIntManager != null)
			{
				if (ownAdsIntManager.getFetchStatus() != FetchStatus.Fetched)
				{
					ownAdsIntManager.fetchAd();
				}

				if (ownAdsIntManager.getFetchStatus() == FetchStatus.Fetched)
				{
					return true;
				}
			}

			return false;
		}

		public void maybeDisplayAd()
		{
			// Example: with lastDisplayTime 30000 ms and now 150000 ms, the gap is 120 seconds,
			// which is not below the default 120, so an ad is shown. At 149999 ms the integer
			// division gives 119, and nothing happens.
			int timeElapsed = (TordeNo.g.tordeNoTime.totalMilis - lastDisplayTime) / 1000;
			if (timeElapsed < secondsBetweenAds)
			{
				return;
			}

			displayAd();
		}

		public void displayAd(bool exitAd = false)
		{
			if (TordeNo.g.cfg.noAdvertsPurchased)
			{
				return;
			}

			if (currentAdvertManager != null)
			{
				// The own-ads provider is never shown through this branch, even when it is
				// current; it always goes through displayOwnAd.
				if (currentAdvertManager != ownAdsIntManager)
				{
					if (currentAdvertManager.getFetchStatus() == FetchStatus.Fetched)
					{
						currentAdvertManager.displayAd(exitAd);
						lastDisplayTime = TordeNo.g.tordeNoTime.totalMilis;
						return;
					}
				}
			}

			// Let's show our own ad...
			displayOwnAd(exitAd);
		}

		public void displayOwnAd(bool exitAd = false)
		{
			if (TordeNo.g.cfg.noAdvertsPurchased)
			{
				return;
			}

			// An exit ad always refetches, passing the exit flag on to the fetch; otherwise an own
			// ad that is already fetched is reused.
			if ((ownAdsIntManager.getFetchStatus() != FetchStatus.Fetched) || exitAd)
			{
				ownAdsIntManager.fetchAd(exitAd);
			}
			ownAdsIntManager.displayAd(exitAd);
			lastDisplayTime = TordeNo.g.tordeNoTime.totalMilis;
		}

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

			if (currentAdvertManager == null)
			{
				currentAdvertManager = getNextValidManager();
				if (currentAdvertManager == null)
				{
					return;
				}
				startCurrentManager();
			}

			FetchStatus fs = currentAdvertManager.getFetchStatus();

			switch (fs)
			{
				// Initializing and NoAd drop the provider; NoAd also covers a base-class fetch
				// that ran over 40 seconds. The next update picks and starts the next provider in
				// order.
				case FetchStatus.Initializing:
					currentAdvertManager = null;
					break;
				case FetchStatus.NoAd:
					currentAdvertManager = null;
					break;
				case FetchStatus.Dismissed:
					// After its ad is closed, the provider is kept and refetched until
					// mustChangeProvider reports a cap reached.
					if (currentAdvertManager.mustChangeProvider())
					{
						currentAdvertManager = null;
					}
					else
					{
						fetchAd();
					}
					break;
				case FetchStatus.Fetching:
				case FetchStatus.Fetched:
				case FetchStatus.Served:
					break;
			}
		}

		/// <summary>
		/// Unlike the banner rotation, this wraps to the start. Example: order b,6 with index 1
		/// goes to 2, wraps to 0 and returns b. Each position is checked once, so null means no
		/// listed ID is registered.
		/// </summary>
		private IntAdManagerImplementation3 getNextValidManager()
		{
			for (int i = 0; i < advertOrder.Count<string>(); i++)
			{
				currentAdvertIndex++;
				if (currentAdvertIndex >= advertOrder.Count<string>())
				{
					currentAdvertIndex = 0;
				}
				int pos = getManagerIndex(advertOrder[currentAdvertIndex]);
				if (pos != -1)
				{
					return advertTypeList[pos];
				}
			}

			return null;
		}
	}
}
