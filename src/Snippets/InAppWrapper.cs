#define __USE_ALTERNATE_IGAP_BILLING 
using System;
using System.Linq;
using System.Collections.Generic;
using TordeNo;

#if __USE_ALTERNATE_IGAP_BILLING
using Xamarin.InAppBilling;
using Xamarin.InAppBilling.Utilities;
#endif


namespace Snippets
{
    public class InAppWrapper : InAppWrapperBase
    {

        #region alternate

#if __USE_ALTERNATE_IGAP_BILLING
        private InAppBillingServiceConnection _serviceConnection;
        private int nConnections;
        private int nDisconnections;
        private int nReconnections;

        private bool oneGPIExceptionSent = false;
        public override void initialize(InAppErrorMessageCallback _errorCallback, InAppPurchasesRefreshedCallback _inAppRefresh, bool logErrors, bool logAll)
        {
            try
            {
                this.logErrors = logErrors;
                this.logAll = logAll;
                if (logAll) this.logErrors = true;

                this.inAppRefresh = _inAppRefresh;
                this.logCallback = _errorCallback;


                _serviceConnection = new InAppBillingServiceConnection((Android.App.Activity)g.activity, g.androidApplicationKey);
                _serviceConnection.OnConnected += () =>
                {

                    nConnections++;
                    this.isAvailable = true;
                    this.isConnected = true;

                    // refresh purchased items after connection
                    refreshPurchasedItems();

                    //we were connected; use them!
                    _serviceConnection.BillingHandler.OnProductPurchased += (string sku) =>
                    {
                        g.log("OnProductPurchased called");
                        refreshPurchasedItems();
                    };

                    _serviceConnection.BillingHandler.OnProductPurchasedError += (int responseCode, string sku) =>
                    {

                        string extra = string.Format("product purchase error {0} {1}", responseCode, sku);
                        extra += getLogTextForErrorReporting();
                        CrashReportHelper.reportUnhandledException(null, extra);   

                    };
                };
                _serviceConnection.OnDisconnected += () =>
                {
                    nDisconnections++;
                    this.isConnected = false;
                    g.log("service has been disconnected");

                    ThreadTools.runInThreadPool(() =>
                    {
                        g.log("try reconnect (sleep 10)");
                        cpp.sleep(10000);
                        g.log("try reconnect");
                        nReconnections++;
                        _serviceConnection.Connect();
                    });


                };

                _serviceConnection.Connect();
                this.isInitialized = true;
            }
            catch (Exception ex)
            {
                CrashReportHelper.reportUnhandledException(ex, "");   
            }
        }

        public void reconnect()
        {

        }

        public void close()
        {
            try
            {
                if (_serviceConnection != null)
                {
                    _serviceConnection.Disconnect();
                }
            }
            catch
            {

            }
        }

        private List<string> getProductIDsAsStringList()
        {
            List<string> retVal = new List<string>();
            foreach (ManualInAppInfo mInfo in productListIDs)
            {
                retVal.Add(mInfo.productID);
            }
            return retVal;
        }

        private void createProductList(IList<Xamarin.InAppBilling.Product> _products)
        {

            if (_products == null)
            {
                if (logAll) logCallback("products is null!!!");
                return;
            }
            else
            {
                if (logAll) logCallback("products is not null");
            }
            
            List<InAppInfo> retList = new List<InAppInfo>();
            InAppInfo lInAppInfo;

            foreach (Xamarin.InAppBilling.Product p in _products)
            {
                lInAppInfo = new InAppInfo();
                lInAppInfo.name = p.Title;
                lInAppInfo.formattedPrice = p.Price;
                lInAppInfo.productID = p.ProductId;
                lInAppInfo.product = p;

                retList.Add(lInAppInfo);
            }
            inAppList = retList;

        }

        private void createPurchasedItemList(IList<Xamarin.InAppBilling.Purchase> purchases)
        {
            purchasedItems.Clear();
            foreach (Xamarin.InAppBilling.Purchase p in purchases)
            {
                purchasedItems.Add(p.ProductId);
g.log("This is purchased: " + p.ProductId);
            if (logAll) logCallback.Invoke("This is purchased: " + p.ProductId);
            }
g.log(string.Format("Purchases: {0} (isConn {1})", purchases.Count(), isConnected));
            if (logAll) logCallback.Invoke("Purchases: " + purchases.Count());
        }

        private string getLogTextForErrorReporting()
        {
            string s = "";
            for (int a = 0; a < g.logText.Count(); a++)
            {
                s += g.logText[a] + "\n";
            }
            return s;
        }

        private void inAppExceptionHandler(Exception e, string extra)
        {
            g.log(e.Message);

            if (!oneGPIExceptionSent)
            {
                CrashReportHelper.reportUnhandledException(e, extra);
            }
            oneGPIExceptionSent = true;
        }


        private async void retrieveInAppInfo()
        {
            if (_serviceConnection == null)
            {
                return;
            }
            g.log(string.Format("retrieveInAppInfo {0} {1} {2}", nConnections, nDisconnections, nReconnections));
            if (logAll) logCallback("retrieving in app info");

            IList<Xamarin.InAppBilling.Product> products;
            try
            {
                if (_serviceConnection == null)
                {
                    g.log("SC null");
                    return;
                }
                if (_serviceConnection.BillingHandler == null)
                {
                    g.log("BH null");
                    return;
                }

                products = await _serviceConnection.BillingHandler.QueryInventoryAsync(getProductIDsAsStringList(), ItemType.Product);

            }
            catch (Exception ex)
            {
                if (_serviceConnection.BillingHandler == null)
                {
                    g.log("BH null 2");

                }
                inAppExceptionHandler(ex, "z1");
                return;
            }

            IList<Xamarin.InAppBilling.Purchase> purchases;
            try
            {
                createProductList(products);

                purchases = _serviceConnection.BillingHandler.GetPurchases(ItemType.Product);

                if (purchases == null)
                {
                    return;
                }
                createPurchasedItemList(purchases);
              
            }
            catch (Exception ex)
            {
                if (_serviceConnection.BillingHandler == null)
                {
                    g.log("BH null 3");

                }
                inAppExceptionHandler(ex, "z2");
            }


            if (inAppRefresh != null)
            {
                inAppRefresh();
            }
        }


        public override void refreshPurchasedItems()
        {

            retrieveInAppInfo();

          
        }



        public override string purchaseProduct(string productName)
        {
            try
            {
                if (!isAvailable)
                {
                    throw new Exception("Tried to purchase but no avaialbe");
                }

                InAppInfo inApp = getInAppByID(productName);
                if (inApp == null)
                {
                    throw new Exception("Hey, tried to purchase " + productName + " but it was not there!");
                }
                

                if (inApp != null)
                {

                    g.log(string.Format("Trying to purchase {3}  ({0} {1} {2})", nConnections, nDisconnections, nReconnections, productName));
                    if (logAll) logCallback("Trying to purchase " + productName);
                    _serviceConnection.BillingHandler.BuyProduct(inApp.product as Xamarin.InAppBilling.Product);



                }


            }
            catch (Exception ex)
            {
                inAppExceptionHandler(ex, "z3");
            }
            return "";
        }

        #region DEBUG

        public void __DEBUG__consumeAllPurchases()
        {
            if (_serviceConnection == null) return;

            if (_serviceConnection.BillingHandler == null) return;


            IList<Xamarin.InAppBilling.Purchase> purchases = _serviceConnection.BillingHandler.GetPurchases(ItemType.Product);
            foreach (Xamarin.InAppBilling.Purchase p in purchases)
            {
                _serviceConnection.BillingHandler.ConsumePurchase(p);

            }
        }

        #endregion

#endif

        #endregion

    }

}
