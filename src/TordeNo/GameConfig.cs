/*
 * Holds player settings, ad and purchase flags, currency counters and the chosen animal as public
 * fields. GameStorage saves and loads the whole object as the cfg property of the common data
 * file, and loadData falls back to a new default instance when that property cannot be read.
 */
using Snippets;

namespace TordeNo
{
	public class GameConfig
	{
		/// <summary>
		/// A fresh config starts with -1 here and in firstInstalledVersion, sound level 3, music
		/// level 2, showControls at 1 and 5 free cash.
		/// </summary>
		public int onlineID = -1;
		public string playerName;
		public int friendsWithScores;
		public int soundSetting = 3;
		public int musicSetting = 2;
		public string facebookId;
		public string facebookAccessToken = "";
		public ControlMethod controlMethod;
		public int sensitivity;
	
		public string country;
		public string selectedCountry;
	
		public int logLevel;
	
		public int sessions;

		public AdvertManagerConfiguration adCfg = new AdvertManagerConfiguration();
		public AdvertManagerConfiguration intAdCfg = new AdvertManagerConfiguration();
		public OwnAdsConfig ownAdsConfig = new OwnAdsConfig();

		public PlayerType selectedAnimal;

		public bool askedToRateUs = false;
		public bool ratedUs = false;
		public bool limitedOffer1Shown = false;
		public bool limitedOffer1Clicked = false;
		public bool iapLogAll = false;
		public bool iapLogErrors = false;
		public int iapAcumulateErrors = 0;

		public int showControls = 1;

		public string lastIP = "8.8.8.8";

		public int firstInstalledVersion = -1;

		public int cashBought;
		public int cashSpent;

		public int cashFree = 5;
		public int tapjoyCash;

		public bool facebookLoginGift;
		public bool facebookLikeGift;

		public bool gotPig;
		public bool gotRooster;
		public bool gotCat;
		public bool noAdvertsPurchased;

		public bool allowInApp = true;
	}
}
