/*
 * Shared state and lookups for an in-app purchase wrapper. Subclasses implement initialize,
 * refreshPurchasedItems and purchaseProduct, and fill inAppList and purchasedItems. Manual-list
 * IDs are lowercased when stored and lookups lowercase their argument, but isPurchased compares
 * exactly. Numbered families "base.0", "base.1" and so on are counted and searched by the final
 * helpers, up to index 98.
 */
using System;
using System.Linq;
using System.Collections.Generic;


namespace Snippets
{
    public abstract class InAppWrapperBase
    {
        /// <summary>
        /// Gates isPurchased: while false, every product reads as not purchased.
        /// </summary>
        public bool isAvailable = false;
        protected bool isConnected = false;

        protected bool isInitialized = false;

        /// <summary>
        /// Stays null until a subclass fills it, and getInAppByID returns null until then.
        /// </summary>
        protected List<InAppInfo> inAppList;
        /// <summary>
        /// Starts empty rather than null, and setComprats keeps it non-null.
        /// </summary>
        protected List<string> purchasedItems = new List<string>();

        protected InAppPurchasesRefreshedCallback inAppRefresh;
        protected InAppErrorMessageCallback logCallback;

        protected bool logErrors = false;
        protected bool logAll = false;

        public abstract void refreshPurchasedItems();

        public abstract string purchaseProduct(string productName);

        public abstract void initialize(InAppErrorMessageCallback _errorCallback, InAppPurchasesRefreshedCallback _inAppRefresh,
            bool logErrors, bool logAll);


        public delegate void InAppErrorMessageCallback(string msg);
        public delegate void InAppPurchasesRefreshedCallback();

        /// <summary>
        /// A manual (i.e. test) list is what allows the app to know what to request from Google
        /// The app will not allow the purchase of items that
        /// are not on the manual list.  This will let us to have test items.  (i.e.
        /// only request from Google that the app knows about).
        /// </summary>
        /// <param name="prodList"></param>
        protected List<ManualInAppInfo> productListIDs;
        /// <summary>
        /// Lowercases the IDs of the caller's own ManualInAppInfo objects in place; a null list or
        /// a null productID throws.
        /// </summary>
        public void setProductListIDs(List<ManualInAppInfo> prodList)
        {
            productListIDs = new List<ManualInAppInfo>();
            foreach (ManualInAppInfo mInfo in prodList)
            {
                mInfo.productID = mInfo.productID.ToLower();
                productListIDs.Add(mInfo);
            }
        }
        /// <summary>
        /// Matches case-insensitively because both the stored IDs and id are lowercase; returns
        /// null before setProductListIDs has run.
        /// </summary>
        public ManualInAppInfo getInfoFromManualProductList(string id)
        {
            if (productListIDs == null)
            {
                return null;
            }
            id = id.ToLower();
            for (int i = 0; i < productListIDs.Count(); i++)
            {
                if (productListIDs[i].productID == id)
                {
                    return productListIDs[i];
                }         
            }

            return null;
        }

        /// <summary>
        /// Stores the caller's list itself, so later changes made through either reference are
        /// shared.
        /// </summary>
        public void setComprats(List<string> llistaComprats)
        {
            if (llistaComprats == null)
            {
                purchasedItems = new List<string>();
            }
            else
            {
                purchasedItems = llistaComprats;
            }
        }
        public List<string> getLlistaComprats()
        {
            return purchasedItems;
        }
        /// <summary>
        /// Uses an exact, case-sensitive Contains with no lowercasing.
        /// </summary>
        public virtual bool isPurchased(string productName)
        {
            if (!isAvailable) return false;
            return purchasedItems.Contains(productName);
        }

        public List<InAppInfo> getInAppPurchaseList()
        {
            return this.inAppList;
        }

        /// <summary>
        /// Lowercases both sides, so "Pack.1" finds "pack.1"; returns null for an empty id, a list
        /// not yet filled, or no match.
        /// </summary>
        public InAppInfo getInAppByID(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            id = id.ToLower();
            if (inAppList == null) return null;
            for (int a = 0; a < inAppList.Count; a++)
            {
                if (inAppList[a].productID.ToLower() == id)
                {
                    return inAppList[a];
                }
            }
            return null;
        }

        // return how many consecutive items were purchased
        // e.g. if there was whatever.0 and whatever.1 it will return 2
        //  if there was none it will return 0
        public int countPurchasedItemsStartingWith(string start)
        {
            // Returns 0 when isAvailable is false; returns 99 only when "start.0" through
            // "start.98" are all purchased.
            int a = 0;

            for (a = 0; a < 99; a++)
            {
                string ss = string.Format("{0}.{1}", start, a);
                if (!isPurchased(ss))
                {
                    return a;
                }
            }

            return a;
        }

        /// <summary>
        /// Counts every available ID with the prefix, consecutive or not; the dot is appended so
        /// "pack" does not match "package.1". StartsWith here is case-sensitive.
        /// </summary>
        public int countAvailableItemsStartingWith(string start)
        {
            int count = 0;
            List<InAppInfo> available = getInAppPurchaseList();
            if (start.EndsWith(".") == false) start += ".";
            foreach (InAppInfo inAppInfo in available)
            {
                if (inAppInfo.productID.StartsWith(start))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Given the purchases .0-.99, find the first one that can be bought
        /// Returns null if not available
        /// </summary>
        /// <param name="baseText"></param>
        /// <returns></returns>
        public string getFirstAvailableOf(string baseText)
        {
            // Lowercased so the generated IDs match the lowercased manual list; isPurchased then
            // sees lowercase IDs. For example, with pack.0 purchased, pack.1 not listed and pack.2
            // listed and unbought, the result is "pack.2".
            baseText = baseText.ToLower();
            for (int a = 0; a < 99; a++)
            {
                string ss = string.Format("{0}.{1}", baseText, a);
                if (!isPurchased(ss))
                {
                    ManualInAppInfo info = getInfoFromManualProductList(ss);
                    if (info != null)
                    {
                        return ss;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True exactly when getFirstAvailableOf finds an unbought, listed index.
        /// </summary>
        public bool isInAppAvailable(string baseText)
        {
            string s = getFirstAvailableOf(baseText);
            if (s == null) return false;
            return true;
        }
    }


}
