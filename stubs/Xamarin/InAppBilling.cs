// Stand-in for Google Play billing (Xamarin.InAppBilling): connects, lists the products asked for with a price,
// owns nothing and ends every purchase cancelled. Only a test's own call to addTestPurchase adds an owned product.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;

namespace Xamarin.InAppBilling
{
	public static class ItemType
	{
		public const string Product = "inapp";
	}

	public class Product
	{
		public string Title { get; set; }
		public string Price { get; set; }
		public string ProductId { get; set; }
	}

	public class Purchase
	{
		public string ProductId { get; set; }
	}

	public class InAppBillingServiceConnection
	{
		internal static List<string> owned = new List<string>();

		public event Action OnConnected;
		public event Action OnDisconnected;

		public InAppBillingHandler BillingHandler { get; private set; }

		public InAppBillingServiceConnection(Activity activity, string publicKey)
		{
		}

		public void Connect()
		{
			BillingHandler = new InAppBillingHandler();
			OnConnected?.Invoke();
		}

		// The service stays bound: nothing is raised.
		public void Disconnect()
		{
		}

		// For tests only (nothing in the game calls it): the store reports this product as owned from now on.
		public static void addTestPurchase(string sku)
		{
			owned.Add(sku);
		}
	}

	public class InAppBillingHandler
	{
		// Play's response code when the buyer backs out.
		const int userCanceled = 1;

		public event Action<string> OnProductPurchased;
		public event Action<int, string> OnProductPurchasedError;

		public Task<IList<Product>> QueryInventoryAsync(IList<string> skuList, string itemType)
		{
			IList<Product> products = skuList.Select(sku => new Product { Title = sku, Price = "$0.99", ProductId = sku }).ToList();
			return Task.FromResult(products);
		}

		public IList<Purchase> GetPurchases(string itemType)
		{
			return InAppBillingServiceConnection.owned.Select(sku => new Purchase { ProductId = sku }).ToList();
		}

		public void BuyProduct(Product product)
		{
			OnProductPurchasedError?.Invoke(userCanceled, product.ProductId);
		}

		public bool ConsumePurchase(Purchase purchase)
		{
			return InAppBillingServiceConnection.owned.Remove(purchase.ProductId);
		}
	}
}

namespace Xamarin.InAppBilling.Utilities
{
}
