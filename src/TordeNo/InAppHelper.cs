/*
 * Keeps the in-app purchase state for the game's currency. initializePurchasableItems gives the
 * product list to g.inAppManager. inAppStatusChanged rebuilds cashBought and the no-adverts flag
 * from the purchases the manager reports. getRemainingCash derives the balance from the config
 * counters, and consumeCash records spending. Error and trace messages go to the network debug
 * log, one at a time or in batches.
 */
using System.Collections.Generic;
using OpenTK.Input;
using OpenTK.Graphics;
using OpenTK.Graphics.ES20;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Snippets;
using TordeNo;
using TordeNo.Menu;
using TordeNo.Networking;
using TordeNo.Gui;

namespace TordeNo
{
	internal static class InAppHelper 
	{
		static string accumulatedString = "";
		static int accumulatedCount = 0;

		public static void initialize()
		{
					
		}
		
		/// <summary>
		/// When iapAcumulateErrors is above 1, timestamped messages are buffered and sent as one
		/// log once the count reaches that value. With a value of 3, the third message sends all
		/// three and resets the buffer. Any other value sends each message immediately.
		/// </summary>
		public static void inAppErrorCallback(string msg)
		{
			if (g.cfg.iapAcumulateErrors > 1) {
				accumulatedString += ServerTime.getServerTimeAsSQLString() + "  ->  " + msg + "\r\n";
				accumulatedCount++;
				if (accumulatedCount >= g.cfg.iapAcumulateErrors) {
					NetSend.debugLog(-1, accumulatedString, "DEBUG_LOG");
					accumulatedCount = 0;
					accumulatedString = "";
				}
			} else {
				NetSend.debugLog(-1, ServerTime.getServerTimeAsSQLString() + "  ->  " + msg, "DEBUG_LOG");
			}
		}

		/// <summary>
		/// Registers 19 products: one ad-removal item plus six cash packs, each in three variants
		/// with the suffixes .0, .1 and .2.
		/// </summary>
		public static void initializePurchasableItems()
		{
			List<ManualInAppInfo> items = new List<ManualInAppInfo>();
			
			ManualInAppInfo tmp;
			
			tmp = new ManualInAppInfo();
			tmp.productID = "removeads.0";
			tmp.description = "REMOVE ADS";
			items.Add(tmp);

			for (int i = 0; i < 3; i++) {
				ManualInAppInfo tmp2;
			
				tmp2 = new ManualInAppInfo();
				tmp2.productID = "cash50." + i;
				tmp2.description = "GET 50⌂";
				items.Add(tmp2);
				tmp2 = new ManualInAppInfo();
				tmp2.productID = "cash110." + i;
				tmp2.description = "GET 110⌂";
				items.Add(tmp2);
				tmp2 = new ManualInAppInfo();
				tmp2.productID = "cash175." + i;
				tmp2.description = "GET 175⌂";
				items.Add(tmp2);
				tmp2 = new ManualInAppInfo();	
				tmp2.productID = "cash250." + i;
				tmp2.description = "GET 250⌂";
				items.Add(tmp2);
				tmp2 = new ManualInAppInfo();
				tmp2.productID = "cash500." + i;
				tmp2.description = "GET 500⌂";
				items.Add(tmp2);
				tmp2 = new ManualInAppInfo();
				tmp2.productID = "cash1000." + i;
				tmp2.description = "GET 1000⌂";
				items.Add(tmp2);

			}
			g.inAppManager.setProductListIDs(items);
		}
		
		/// <summary>
		/// Recomputes cashBought from scratch on each call by counting purchases per product prefix
		/// and multiplying by the pack size. For example, one cash110 and one cash250 purchase
		/// gives 360. Because it is rebuilt rather than added to, repeated calls do not
		/// double-count.
		/// </summary>
		public static void inAppStatusChanged()
		{
			int amountCash = 0;
			g.log("In app status changed");
			if (g.cfg.iapLogAll == true) {
				inAppErrorCallback("inAppStatusChanged called");
			}
			
			int quant = 0;
			quant = g.inAppManager.countPurchasedItemsStartingWith("cash50");
			amountCash += (quant * 50);
			quant = g.inAppManager.countPurchasedItemsStartingWith("cash110");
			amountCash += (quant * 110);
			quant = g.inAppManager.countPurchasedItemsStartingWith("cash175");
			amountCash += (quant * 175);
			quant = g.inAppManager.countPurchasedItemsStartingWith("cash250");
			amountCash += (quant * 250);
			quant = g.inAppManager.countPurchasedItemsStartingWith("cash500");
			amountCash += (quant * 500);
			quant = g.inAppManager.countPurchasedItemsStartingWith("cash1000");
			amountCash += (quant * 1000);
			g.cfg.cashBought = amountCash;
			
			quant = 0;
			quant = g.inAppManager.countPurchasedItemsStartingWith("removeads");
			// Ads count as removed if any purchase starts with removeads.
			g.cfg.noAdvertsPurchased = quant > 0;
			
			if (g.cfg.iapLogAll == true) {
				inAppErrorCallback(string.Format("inAppStatus changed ended: td {0}  ads {1}", amountCash, g.cfg.noAdvertsPurchased));
			}
		}

		/// <summary>
		/// The balance is never stored; it is derived on each call. For example, free 10 + bought
		/// 110 − spent 30 + tapjoyCash 0, plus 5 for ratedUs, gives 95.
		/// </summary>
		public static int getRemainingCash()
		{
			int remaining = g.cfg.cashFree + g.cfg.cashBought - g.cfg.cashSpent + g.cfg.tapjoyCash;
			if (g.cfg.facebookLoginGift == true) {
				remaining += 5;
			}
			if (g.cfg.facebookLikeGift == true) {
				remaining += 5;
			}
			if (g.cfg.ratedUs == true) {
				remaining += 5;
			}
			if (g.cfg.limitedOffer1Clicked == true) {
				remaining += 100;
			}
			return remaining;
		}
		
		public static void consumeCash(int cash)
		{
			// Spending only raises cashSpent, which lowers what getRemainingCash reports by the
			// same amount.
			g.cfg.cashSpent += cash;
		}
	}
}
