// Stand-in for the Samsung in-app store's Android side (com.valvitix.samsungstore): a billing
// stand-in that answers unpaid. Only a test's own call to Pay makes a product paid; the store
// holds the products its caller stocks. Results go to the Unity object through UnitySendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using com.unity3d.player;
using java.util;

namespace com.valvitix.samsungstore
{
	public sealed class IAPService
	{
	}

	public sealed class ProductVo
	{
		public string productId;
		public string type = "item";
		public string price;
		public double priceAmount;
		public string currencyCode;
	}

	public sealed class PurchaseVo
	{
		public string productId;
		public string purchaseToken;
		public string verifyUrl;
		public double priceAmount;
		public string currencyCode;
		public bool restored;
	}

	public sealed class StoreModuleProxy
	{
		private const string UnityObjectName = "ValtaRoSDKStoreSamsung";

		private static readonly Dictionary<string, ProductVo> stock = new Dictionary<string, ProductVo>();
		private static readonly List<PurchaseVo> paid = new List<PurchaseVo>();

		private readonly Dictionary<string, object> eventArgs = new Dictionary<string, object>();
		private ArrayList inventory = new ArrayList(new object[0]);
		private ArrayList purchases = new ArrayList(new object[0]);

		public StoreModuleProxy(Type service, object activity, string verificationId)
		{
		}

		/// <summary>The caller stocks a product of the stand-in store.</summary>
		public static void Stock(string productId, string price, double priceAmount, string currencyCode)
		{
			stock[productId] = new ProductVo { productId = productId, price = price, priceAmount = priceAmount, currencyCode = currencyCode };
		}

		/// <summary>A test's own call: the product is paid, as if the user had bought it.</summary>
		public static void Pay(string productId)
		{
			ProductVo product;
			stock.TryGetValue(productId, out product);
			paid.Add(new PurchaseVo
			{
				productId = productId,
				purchaseToken = Guid.NewGuid().ToString("N"),
				priceAmount = product?.priceAmount ?? 0,
				currencyCode = product?.currencyCode
			});
		}

		/// <summary>Empties the store: no stock, nothing paid.</summary>
		public static void Clear()
		{
			stock.Clear();
			paid.Clear();
		}

		public void setTestEnabled(bool enabled)
		{
		}

		public void setDebugEnabled(bool enabled)
		{
		}

		public void start()
		{
			Send("OnInitializeSucceeded", null);
			ListPurchases("OnInitialQueryPurchasesSucceeded");
		}

		public void queryPurchases()
		{
			ListPurchases("OnQueryPurchasesSucceeded");
		}

		public void queryInventory(string[] productIds)
		{
			inventory = new ArrayList(productIds.Where(stock.ContainsKey).Select(id => stock[id]));
			Send("OnQueryInventorySucceeded", null);
		}

		public void launchPurchaseFlow(string productId)
		{
			PurchaseVo purchase = paid.FirstOrDefault(p => p.productId == productId);
			if (purchase == null)
			{
				Send("OnPurchaseFailed", new PurchaseVo { productId = productId });
				return;
			}

			purchase.restored = false;
			Send("OnPurchaseSucceeded", purchase);
		}

		public void consumeProduct(string productId, string purchaseToken)
		{
			PurchaseVo purchase = paid.FirstOrDefault(p => p.productId == productId && (string.IsNullOrEmpty(purchaseToken) || p.purchaseToken == purchaseToken));
			if (purchase == null)
			{
				Send("OnConsumeFailed", new PurchaseVo { productId = productId });
				return;
			}

			paid.Remove(purchase);
			Send("OnConsumeSucceeded", purchase);
		}

		public void consumeAllConsumableProducts()
		{
			if (paid.Count == 0)
			{
				Send("OnConsumeFailed", new PurchaseVo());
			}

			foreach (PurchaseVo purchase in paid.ToList())
			{
				consumeProduct(purchase.productId, purchase.purchaseToken);
			}
		}

		public object getEventArgs(string message)
		{
			return eventArgs[message];
		}

		public ArrayList getInventory()
		{
			return inventory;
		}

		public ArrayList getPurchases()
		{
			return purchases;
		}

		private void ListPurchases(string method)
		{
			purchases = new ArrayList(paid.Select(p => new PurchaseVo
			{
				productId = p.productId,
				purchaseToken = p.purchaseToken,
				priceAmount = p.priceAmount,
				currencyCode = p.currencyCode,
				restored = true
			}));
			Send(method, null);
		}

		private void Send(string method, object args)
		{
			string message = method + ":" + eventArgs.Count;
			eventArgs[message] = args;
			UnityPlayer.UnitySendMessage(UnityObjectName, method, message);
		}
	}
}
