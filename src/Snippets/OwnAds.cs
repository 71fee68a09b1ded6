/*
 * Builds a list of ad banners for other games from a KML configuration and chooses which one to
 * show. OwnAds reads the config text held in the shared OwnAdsConfig, or a built-in file for the
 * store when that text is empty. Through OwnAdsBase it parses the banners, a game order and a
 * selection method, and it starts downloads for missing media of ordered games. getBannerAd then
 * picks a banner by method, skips clicked games and games without an image file, and loads the
 * texture. OwnAdsControlHelper turns back presses and menu commands on a shown ad into dismissal,
 * tracking events and opening the advertised game.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets
{
    /// <summary>
    /// Loads own ad banners and their display order from a KML configuration.
    /// </summary>
    internal abstract class OwnAdsBase
    {
        /// <summary>
        /// Chooses the strategy in getBannerAd; -1 means no key matched, and getBannerAd's default
        /// branch then treats it like 2.
        /// </summary>
        protected int method;
        /// <summary>
        /// One entry per file child of a banner, so a game can own several entries; the base class
        /// only appends here.
        /// </summary>
        protected List<AdElement> bannerList = new List<AdElement>();
        /// <summary>
        /// Game ids in display order, never containing TordeNo.g.gameID.
        /// </summary>
        protected List<int> orderList = new List<int>();

        /// <summary>
        /// Every file child becomes its own AdElement and shares the banner's id and link; a banner
        /// without file children adds nothing.
        /// </summary>
        public void loadElement(KMLTree tree)
        {
            int gameID = tree.getInt("id");
            string gameLink = tree.getString("link");
            List<KMLTree> tFiles = tree.findAll("file");
            foreach (KMLTree tFile in tFiles)
            {
                AdElement element = new AdElement();
                element.gameID = gameID;
                element.gameLink = gameLink;
                element.mediaFile = tFile.getValue() as string;

                bannerList.Add(element);
            }
        }

        public bool reloadOwnAdInformation(int currentGameID, string country, MemoryStream stream)
        {
            if (stream == null)
                return false;

            // A blank or null country becomes empty, so the country keys looked up below read
            // "ownAdOrder_" and "ownAdMethod_".
            if (string.IsNullOrWhiteSpace(country))
                country = "";

            KMLTree tree = KMLTree.createKMLTree(stream);

            if (tree == null)
                return false;

            List<KMLTree> bannerTrees = tree.findAll("banner");
            foreach (KMLTree banner in bannerTrees)
            {
                loadElement(banner);
            }

            // load orderList by country, if not available select by game id.
            string orderString;

            // Lookup falls from country to game id to the plain key. For example, with country
            // "de" and game 7 it tries ownAdOrder_de, then ownAdOrder_7, then ownAdOrder.
            orderString = tree.getString("ownAdOrder_" + country);
            if (string.IsNullOrWhiteSpace(orderString))
                orderString = tree.getString(string.Format("ownAdOrder_{0}", currentGameID));

            if (string.IsNullOrWhiteSpace(orderString))
                orderString = tree.getString("ownAdOrder");

            orderList = parseOrderList(orderString);


            // The method uses its own fallback chain, so it can come from a different level than
            // the order list.
            method = tree.getInt("ownAdMethod_" + country, -1);
            if (method == -1)
                method = tree.getInt(string.Format("ownAdMethod_{0}", currentGameID), -1);
            if (method == -1)
                method = tree.getInt("ownAdMethod", -1);
            return true;
        }

        /// <summary>
        /// Stops at the first empty item, so "3,,8" keeps only the first item, while a trailing
        /// comma is harmless.
        /// </summary>
        List<int> parseOrderList(string orderString)
        {
            string[] strList;
            List<int> outputList = new List<int>();
            strList = orderString.Split(',');

            for (int i = 0; i < strList.Count(); ++i)
            {
                if (strList[i].Length == 0)
                    break;
                int iOut = cpp.atoi(strList[i]);
                if (iOut != TordeNo.g.gameID) // this game's own id is never added
                    outputList.Add(iOut);
            }
            return outputList;
        }

        /// <summary>
        /// Resets the cursor so in-order picks start from the beginning; the new text takes effect
        /// only at the next reloadOwnAdInformation.
        /// </summary>
        public void setConfigurationString(string str)
        {
            TordeNo.g.cfg.ownAdsConfig.ownAdsString = str;
            TordeNo.g.cfg.ownAdsConfig.currentOwnAd = 0;
        }
    }
    /// <summary>
    /// Selects own ad banners from the configuration string or the built-in defaults.
    /// </summary>
    internal class OwnAds : OwnAdsBase
    {
        public const int ownAdsVersion = 4;

        /// <summary>
        /// Id of the running game; processMedia never downloads media for banners carrying this id.
        /// </summary>
        int gameID;
        /// <summary>
        /// Separate cursor for exit ads in forced-click mode, swapped into cfg.currentOwnAd around
        /// each exit pick.
        /// </summary>
        int currentEndingOwnAd;

        /// <summary>
        /// Reads the shared configuration on every access, so changes made through
        /// TordeNo.g.cfg show here at once.
        /// </summary>
        OwnAdsConfig cfg { get { return TordeNo.g.cfg.ownAdsConfig; } }

        public OwnAds(int _gameID)
        {
            gameID = _gameID;
        }

        /// <summary>
        /// Checksum of the configuration string, ignoring line breaks.
        /// </summary>
        /// <returns></returns>
        public int getCurrentStringChecksum()
        {
            // Line breaks are removed, so the same text with different line endings gives the same
            // checksum.
            string str = cfg.ownAdsString.Replace("\r", "").Replace("\n", "");
            return Tools.checksum24bits(str);
        }

        /// <summary>
        /// Clears bannerList first, because the base reload only appends. Any exception gives
        /// false, with the lists left as far as parsing got.
        /// </summary>
        public bool reloadOwnAdInformation(int currentGameID, string country)
        {
            bannerList.Clear();
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(cfg.ownAdsString);
                MemoryStream stream = new MemoryStream(bytes);
                // An empty config string yields zero bytes and switches to the built-in file for
                // the store.
                if (stream == null || bytes.Length <= 0)
                {
                    stream = FileIO.readContentFile(string.Format("Content/builtInAds/defaultOwnAds_{0}.kml", PlatformInfo.getStoreSmallName()));
                    if (stream == null)
                        return false;
                }
                bool status = reloadOwnAdInformation(currentGameID, country, stream);
                if (!status)
                    return false;

                foreach (AdElement element in bannerList)
                {
                    processMedia(element);
                }

                // Forced-click mode restarts its order from the first game after each reload.
                if (method == 2)
                    cfg.currentOwnAd = 0;
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Downloads only when the banner belongs to another game, its media is in neither the
        /// content nor the local files, and its game is in orderList.
        /// </summary>
        void processMedia(AdElement element)
        {
            if (element.gameID != gameID)
            {
                bool mediaExists = element.checkMediaExists();

                if (!mediaExists)
                {
                    if (orderList.Contains(element.gameID))
                    {
                        downloadMedia(element);
                    }
                }
            }
        }

        /// <summary>
        /// A link starting with "http" is used as is; a bare name is placed under /ads/img/. The
        /// download is only started, and the method returns true either way.
        /// </summary>
        bool downloadMedia(AdElement element)
        {
            string url;
            if (element.mediaFile.StartsWith("http"))
            {
                url = element.mediaFile;
            }
            else
            {
                url = string.Format("/ads/img/{0}", element.mediaFile);
            }

            TordeNo.Networking.NetSend.downloadFile(url);
            return true;
        }

        List<AdElement> getBannerListByID(int gameID)
        {
            List<AdElement> outputList = new List<AdElement>();
            for (int i = 0; i < bannerList.Count(); ++i)
            {
                if (bannerList[i].gameID == gameID)
                    outputList.Add(bannerList[i]);
            }
            return outputList;
        }

        /// <summary>
        /// Picks a random banner of the given game.
        /// </summary>
        /// <param name="gameID"></param>
        /// <returns></returns>
        public AdElement getBannerAdByID(int gameID)
        {
            List<AdElement> idBannerList = getBannerListByID(gameID);
            int count = idBannerList.Count();
            if (count == 0)
                return null;
            int rnd = cpp.randBetween(0, count);
            return idBannerList[rnd];
        }

        /// <summary>
        /// Walks the whole orderList in a circle from a random start. With 4 ids and rnd 2 it
        /// checks indices 2, 3, 0, 1 and returns the first unclicked game with an available image.
        /// An empty list gives null.
        /// </summary>
        AdElement getRandomBannerAd()
        {
            int count = orderList.Count();

            int rnd = cpp.randBetween(0, count);

            for (int ti = 0; ti < count; ++ti)
            {
                int i = (ti + rnd) % count;
                if (i >= 0 && i < count)
                {
                    int gameID = orderList[i];
                    if (!cfg.clickedGames.Contains(gameID))
                    {
                        AdElement element = getBannerAdByID(gameID);
                        if (element != null)
                        {
                            if (element.isTextureFileAvailable())
                                return element;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The shared cursor advances for every candidate, skipped ones too, so the next call
        /// starts after the returned game. With a cursor of 5 and 3 ids, index 2 is tried and the
        /// cursor becomes 6, then wraps to 0.
        /// </summary>
        AdElement getBannerInOrder()
        {
            if (orderList.Count() == 0)
                return null;

            int count = orderList.Count();
            for (int ti = 0; ti < count; ++ti)
            {
                int i = cfg.currentOwnAd % count;
                cfg.currentOwnAd += 1;
                if (cfg.currentOwnAd >= count)
                {
                    cfg.currentOwnAd = 0;
                }
                if (i >= 0 && i < count)
                {
                    int gameID = orderList[i];
                    if (!cfg.clickedGames.Contains(gameID))
                    {
                        AdElement element = getBannerAdByID(gameID);
                        if (element != null)
                        {
                            if (element.isTextureFileAvailable())
                                return element;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Exit ads use their own position: the main cursor is saved, the exit cursor is swapped
        /// in, and after the pick the advanced exit cursor is stored and the main one restored.
        /// </summary>
        AdElement getBannerOrderForcedClick(bool isExitAd)
        {
            AdElement element;
            if (!isExitAd)
            {
                element = getBannerInOrder();
            }
            else
            {
                int currentOwnAd = cfg.currentOwnAd;
                cfg.currentOwnAd = currentEndingOwnAd;
                element = getBannerInOrder();
                currentEndingOwnAd = cfg.currentOwnAd;
                cfg.currentOwnAd = currentOwnAd;
            }
            return element;
        }

        AdElement getBannerUltraForcedMode()
        {
            // The cursor is reset on every call, so this mode always returns the first unclicked,
            // available game in the order.
            cfg.currentOwnAd = 0; // use always the first item
            return getBannerInOrder();
        }

        public AdElement getBannerAd(bool isExitAd = false)
        {
            // Both lists must be filled by a reload first; before that every call returns null.
            if (bannerList.Count() == 0)
                return null;

            if (orderList.Count() == 0)
                return null;

            AdElement element;
            switch (method)
            {
                case 0:
                    element = getRandomBannerAd();
                    if (element != null)
                    {
                        element.loadImage();
                    }
                    return element;
                case 1:
                    element = getBannerInOrder();
                    if (element != null)
                    {
                        element.loadImage();
                    }
                    return element;
                case 2:
                // Any method value other than 0, 1 or 3, including -1, uses forced-click mode.
                default:
                    element = getBannerOrderForcedClick(isExitAd);
                    if (element != null)
                    {
                        element.loadImage();
                    }
                    return element;
                case 3:
                    element = getBannerUltraForcedMode();
                    if (element != null)
                    {
                        element.loadImage();
                    }
                    return element;
            }
        }

        /// <summary>
        /// Every pick mode skips games in clickedGames, so a clicked game leaves the rotation;
        /// duplicates are not added.
        /// </summary>
        public void addToClickedList(AdElement elem)
        {
            int gameID = elem.gameID;
            if (!cfg.clickedGames.Contains(gameID))
            {
                cfg.clickedGames.Add(gameID);
            }
        }

        public bool isGameClicked(int gameID)
        {
            if (cfg.clickedGames.Contains(gameID))
                return true;
            return false;
        }
    }

    /// <summary>
    /// One instance, reached through TordeNo.g.cfg, is shared by the cursor logic, the config text
    /// and the clicked list.
    /// </summary>
    public class OwnAdsConfig
    {
        public int currentOwnAd = 0;
        public string ownAdsString = "";
        public List<int> clickedGames = new List<int>();
    }

    /// <summary>
    /// Handles the input of a full-screen own ad.
    /// </summary>
    abstract class OwnAdsControlHelper
    {
        public delegate void OnDismiss(OwnAdsControlHelper sender);

        protected AdElement ad;
        protected bool isExitAd;
        /// <summary>
        /// Static, so the count is shared by every helper; it labels tracking events and, at 1,
        /// makes back exit the main state machine.
        /// </summary>
        protected static int adShownCount;

        public event OnDismiss Dismiss;

        protected abstract void playBackSound();
        protected abstract void dismissAd();

        /// <summary>
        /// The back flag is cleared here, so one press is handled once. The event label is the
        /// shown count, or "exitAd" for exit ads.
        /// </summary>
        public void Update(TordeNoTime gameTime)
        {
            string logComm;

            string adType = string.Format("{0}", adShownCount);
            if (isExitAd)
                adType = "exitAd";

            if (TordeNo.g.backPressed) // back
            {
                playBackSound();
                TordeNo.g.backPressed = false;
                internalDismissAd();
                trackGameClick(ad, adType, "skip");
                if (adShownCount == 1)
                    TordeNo.g.mainFSM.Exit();
            }

            if (TordeNo.Gui.MenuGenerator.RtUpdate(out logComm))
            {
                switch (logComm)
                {
                    case "back":
                        trackGameClick(ad, adType, "skip");
                        playBackSound();
                        internalDismissAd();
                        break;
                    case "exit":
                        trackGameClick(ad, adType, "skip");
                        TordeNo.g.mainFSM.Exit();
                        playBackSound();
                        break;
                    // Dismisses before tracking and opening the game, so subscribers see the
                    // dismissal first.
                    case "try":
                        playBackSound();
                        internalDismissAd();
                        trackGameClick(ad, adType, "click");
                        tryGame();
                        break;
                    case "moreGames":
                        playBackSound();
                        internalDismissAd();
                        TordeNo.g.googleTracker.trackEvent("fullAdvert", "moreGames", adType);
                        Tools.openOurGames(TordeNo.g.gameID, TordeNo.g.cfg.onlineID);
                        break;
                }
            }
        }

        /// <summary>
        /// Subscribers are notified before the subclass's own dismissAd runs.
        /// </summary>
        void internalDismissAd()
        {
            if (Dismiss != null) 
                Dismiss(this);

            dismissAd();
        }

        /// <summary>
        /// Sends two events: one per game id, and one per media file whose label gets the status
        /// added, for example "exitAd:click".
        /// </summary>
        void trackGameClick(AdElement ad, string label, string status)
        {
            TordeNo.g.googleTracker.trackEvent("fullAdvert", "game_" + ad.gameID, label);
            TordeNo.g.googleTracker.trackEvent("fullAdvertMediaType", ad.mediaFile, label + ":" + status);
        }

        void tryGame()
        {
            // Marks the game as clicked first, so it leaves every rotation. Links starting with
            // "http" open in the browser; anything else goes to the marketplace.
            TordeNo.g.ownAds.addToClickedList(ad);

            if (ad.gameLink.StartsWith("http"))
            {
                Tools.openBrowser(ad.gameLink);
            }
            else
            {
                Tools.openMarketplace(ad.gameLink);
            }
        }

        public abstract void Draw(TordeNoTime gt);
    }
    /// <summary>
    /// Each element has id, optional/required game link, and image file that can be with path (local file), or just image file name (at the time it should be at least on CONTENT).
    /// </summary>
    [DebuggerDisplay("{gameID} {gameLink}")]
    public class AdElement
    {
        /// <summary>
        /// Keeps only the part after the last '/', so "img/a.png" becomes
        /// "Content/builtInAds/a.png".
        /// </summary>
        public string mediaFileOnContent
        {
            get
            {
                string file = this.mediaFile;
                int delim = file.LastIndexOf('/');
                if (delim != -1)
                {
                    file = file.Substring(delim + 1);
                }
                return string.Format("Content/builtInAds/{0}", file);
            }
        }

        public int gameID = -1;
        public string mediaFile = "";
        public string gameLink = "";

        /// <summary>
        /// This is actual image!
        /// </summary>
        public Texture2D tex;

        bool loadingImage;

        /// <summary>
        /// Try to load actual media image, from the content files first, then from local files.
        /// </summary>
        /// <returns>False when the image is still loading or could not be read.</returns>
        public bool loadImage()
        {
            if (loadingImage)
                return false;

            if (FileIO.contentFileExists(mediaFileOnContent))
            {
                return loadImage(mediaFileOnContent);
            }
            else if (FileIO.localFileExists(mediaFile))
            {
                return loadImage(mediaFile);
            }

            return false;
        }

        bool loadImage(string fn)
        {
            MemoryStream stream;
            // The "Content/" prefix that mediaFileOnContent adds selects the content reader.
            if (fn.StartsWith("Content/"))
            {
                stream = FileIO.readContentFile(fn);
            }
            else
            {
                stream = FileIO.readLocalFile(fn);
            }
            if (stream == null)
                return false;

            // The old texture is freed only after a new stream was read, so a failed read keeps
            // the previous texture.
            unloadImage();
            tex = Tools.safeLoadFromStream(stream);
            return true;
        }

        public void unloadImage()
        {
            if (tex != null)
            {
                tex.Dispose();
                tex = null;
            }
        }

        /// <summary>
        /// Checks the same two places in the same order as loadImage, without reading the file.
        /// </summary>
        public bool isTextureFileAvailable()
        {
            if (FileIO.contentFileExists(mediaFileOnContent))
                return true;

            if (FileIO.localFileExists(mediaFile))
                return true;

            return false;
        }

        public bool checkMediaExists()
        {
            if (FileIO.contentFileExists(mediaFileOnContent))
                return true;

            if (FileIO.localFileExists(mediaFile))
                return true;

            return false;
        }
    }
}
