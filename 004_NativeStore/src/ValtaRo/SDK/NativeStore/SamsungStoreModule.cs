/*
 * Implements INativeStoreModule on top of a Java proxy object and a GameObject whose component
 * holds one-string handler methods for the proxy's results. Initialize creates the GameObject and
 * component, builds the proxy and calls start. Until that proxy exists, requests such as
 * QueryInventory, Purchase and Consume silently do nothing. The handlers fetch event data back
 * from the proxy through getEventArgs, getInventory or getPurchases, update the shared products
 * and purchases dictionaries, and raise the module's events. The query methods read product
 * metadata, consumable flags and purchase tokens from those dictionaries.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valtanix;
using Valtanix.Native;

namespace ValtaRo.SDK.NativeStore
{
	/// <summary>
	/// Samsung IAP Store module.
	/// </summary>
	public class SamsungStoreModule : INativeStoreModule
	{
		#region INativeStoreModule events

		public event Action InitPurchasesSucceeded;
		public event Action InitPurchasesFailed;
		public event Action QueryInventorySucceeded;
		public event Action QueryInventoryFailed;
		public event Action RestorePurchasesSucceeded;
		public event Action RestorePurchasesFailed;
		public event Action<IPurchaseArgs> PurchaseSucceeded;
		public event Action<string> PurchaseFailed;
		public event Action<IPurchaseArgs> ConsumeSucceeded;
		public event Action<string> ConsumeFailed;

		#endregion INativeStoreModule events

		#region INativeStoreModule properties

		/// <summary>
		/// Constant false: this module tracks no requests, so callers get no busy signal from it.
		/// </summary>
		public bool IsOperationInProgress { get { return false; } }
		/// <summary>
		/// Becomes true only in the component's OnInitializeSucceeded. It is set false on an
		/// initialization callback failure or on a setup exception.
		/// </summary>
		public bool IsInitialized { get; private set; }

		#endregion INativeStoreModule properties

		#region Native components

		private GameObject gameObject;
		private SamsungStoreComponent component;
		/// <summary>
		/// Created in Initialize. The public request methods check it for null before calling into
		/// Java.
		/// </summary>
		private AndroidJavaObject javaObject;

		#endregion Native components

		#region Store data structures

		/// <summary>
		/// Ids sent with queryInventory; SetProductIds replaces the whole list.
		/// </summary>
		private readonly List<string> productIds = new List<string>();
		/// <summary>
		/// Keyed by product id. Entries come from SetNonconsumables and from inventory results, and
		/// a later source updates the existing entry instead of replacing it, so the consumable
		/// flag and the price data survive each other.
		/// </summary>
		private readonly Dictionary<string, ProductInfo> products = new Dictionary<string, ProductInfo>();
		/// <summary>
		/// Keyed by purchase token rather than product id, so one product can have several entries.
		/// IsPurchased and Consume therefore search the values by ProductId.
		/// </summary>
		private readonly Dictionary<string, PurchaseInfo> purchases = new Dictionary<string, PurchaseInfo>();

		#endregion Store data structures

		#region Initialization

		/// <summary>
		/// Initialize the module.
		/// </summary>
		public void Initialize()
		{
			// The current activity is passed to the proxy. Both using blocks dispose these local
			// Java references when Initialize exits.
			using (var unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (var currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				try
				{
					// The PM_IAP_VER_ID parameter becomes the proxy's third constructor argument,
					// after the service class and the activity.
					string googlePlayKey = PluginManager.GetParameter("PM_IAP_VER_ID");
					object[] arguments = new object[] {
						new AndroidJavaClass("com.valvitix.samsungstore.IAPService"),
						currentActivity,
						googlePlayKey
					};

					gameObject = new GameObject("ValtaRoSDKStoreSamsung");
					// The object stays inactive while it is wired up. Unity runs the component's
					// Awake only on activation, so Module is already set by then.
					gameObject.SetActive(false);

					// Keeps the callback receiver alive across scene loads.
					UnityEngine.Object.DontDestroyOnLoad(gameObject);

					component = gameObject.AddComponent<SamsungStoreComponent>();
					component.Module = this;

					javaObject = new AndroidJavaObject("com.valvitix.samsungstore.StoreModuleProxy", arguments);
					javaObject.Call("setTestEnabled", false);
					javaObject.Call("setDebugEnabled", false);

					gameObject.SetActive(true);
					// start is called last, so any callback it triggers finds the component active
					// and its Module set.
					javaObject.Call("start");
				}
				catch (Exception e)
				{
					// Any exception during setup leaves IsInitialized false and raises
					// InitPurchasesFailed instead of propagating.
					Log.Info("SamsungStoreModule::Initialize failed with exception: ");
					Log.Info(e.Message);
					Log.Info(e.StackTrace);

					IsInitialized = false;
					if (InitPurchasesFailed != null)
						InitPurchasesFailed();
				}
			}
		}

		/// <summary>
		/// Deinitialize the module.
		/// </summary>
		public void Deinitialize()
		{
			// do nothing
		}

		#endregion Initialization

		#region Querying operations

		/// <summary>
		/// Query the Store inventory.
		/// </summary>
		public void QueryInventory()
		{
			// Sends the current productIds as one Java String array; the cast to object stops C#
			// from spreading the array into separate params arguments. Results arrive in
			// OnQueryInventorySucceeded or OnQueryInventoryFailed.
			if (javaObject != null)
				javaObject.Call("queryInventory", (object)productIds.ToArray());
		}

		#endregion Querying operations

		#region Purchasing operations

		/// <summary>
		/// Restore all purchases.
		/// </summary>
		public void RestorePurchases()
		{
			// Delegates with shouldConsume set to true.
			RestorePurchases(true);
		}

		/// <summary>
		/// Restore all purchases.
		/// </summary>
		/// <param name="shouldConsume">If set to <c>true</c> should consume purchases.</param>
		public void RestorePurchases(bool shouldConsume)
		{
			// Asks the proxy for owned purchases. Results come back through
			// OnQueryPurchasesSucceeded or OnQueryPurchasesFailed.
			if (javaObject != null)
				javaObject.Call("queryPurchases");
		}

		/// <summary>
		/// Purchase a product.
		/// </summary>
		/// <param name="productId">Product identifier.</param>
		public void Purchase(string productId)
		{
			// The outcome arrives later through OnPurchaseSucceeded, OnPurchaseCancelled,
			// OnPurchaseOwned or OnPurchaseFailed; the last three all raise PurchaseFailed.
			if (javaObject != null)
				javaObject.Call("launchPurchaseFlow", productId);
		}

		/// <summary>
		/// Returns true, if purchased.
		/// </summary>
		/// <returns><c>true</c>, if purchased, <c>false</c> otherwise.</returns>
		/// <param name="productId">Product identifier.</param>
		public bool IsPurchased(string productId)
		{
			// Sees only purchases cached by purchase and restore callbacks in this session. An
			// entry marked Consumed still counts here.
			if (purchases.Values.Any(p => p.ProductId.Equals(productId)))
				return true;

			return false;
		}

		#endregion Purchasing operations

		#region Consume operations

		/// <summary>
		/// Consume the specified purchase.
		/// </summary>
		/// <param name="productId">Product identifier.</param>
		public void Consume(string productId)
		{
			if (javaObject != null)
			{
				ProductInfo product;
				PurchaseInfo purchase = null;

				// A token is searched for only when productId is in products; an unknown id, or a
				// known one with no cached purchase, sends an empty token. For example, 'coins'
				// with a purchase cached under token 't1' sends ('coins', 't1'). When several
				// purchases match, FirstOrDefault takes the first in dictionary order.
				if (products.TryGetValue(productId, out product))
					purchase = purchases.Values.FirstOrDefault(p => p.ProductId.Equals(productId));

				string purchaseToken = (purchase != null) ? purchase.PurchaseToken : string.Empty;
				Log.Info(string.Format("SamsungStoreModule::Consume productId: {0} purchaseToken {1}", productId, purchaseToken));

				// The result arrives through OnConsumeSucceeded or OnConsumeFailed.
				javaObject.Call("consumeProduct", productId, purchaseToken);
			}
		}

		/// <summary>
		/// Consume all purchases.
		/// </summary>
		public void ConsumeAll()
		{
			if (javaObject != null)
				javaObject.Call("consumeAllConsumableProducts");
		}

		#endregion Consume operations

		#region Setup products

		/// <summary>
		/// Set the product list.
		/// </summary>
		/// <param name="ids">Product identifiers.</param>
		public void SetProductIds(IEnumerable<string> ids)
		{
			// Replaces the previous list and leaves products untouched. Duplicate ids are kept and
			// sent as they are.
			productIds.Clear();
			productIds.AddRange(ids);
		}

		/// <summary>
		/// Set the non-consumables.
		/// </summary>
		/// <param name="nonconsumables">Nonconsumables.</param>
		public void SetNonconsumables(IEnumerable<string> nonconsumables)
		{
			Log.Info("SamsungStoreModule::SetNonconsumables");

			// Marks each listed id non-consumable, creating a bare entry with empty price fields
			// when the id is not yet known. Ids that are not listed keep their current flag, which
			// defaults to true.
			foreach (string id in nonconsumables)
			{
				if (products.ContainsKey(id))
					products[id].Update(false);
				else
					products[id] = new ProductInfo(id, false);
			}
		}

		/// <summary>
		/// Returns true if specified product is consumable.
		/// </summary>
		/// <param name="productId">Product identifier.</param>
		public bool IsConsumable(string productId)
		{
			Log.Info("SamsungStoreModule::IsConsumable");

			ProductInfo product;
			// Unknown ids report false, although entries created from inventory data default to
			// consumable.
			return products.TryGetValue(productId, out product) && product.Consumable;
		}

		/// <summary>
		/// Gets the product count.
		/// </summary>
		/// <returns>The product count.</returns>
		public int GetProductCount()
		{
			// Counts every entry, including bare ones made by SetNonconsumables before any
			// inventory arrived.
			return products.Count;
		}

		/// <summary>
		/// Tries to get the price of specified product.
		/// </summary>
		/// <returns><c>true</c>, if get price <c>false</c> otherwise.</returns>
		/// <param name="productId">Product identifier.</param>
		/// <param name="price">Price.</param>
		public bool TryGetPrice(string productId, out string price)
		{
			Log.Info("SamsungStoreModule::TryGetPrice");

			ProductInfo product;
			if (products.TryGetValue(productId, out product))
			{
				// Price is the formatted string exactly as the store sent it. A bare entry gives
				// an empty string and still returns true.
				price = product.Price;
				return true;
			}

			price = null;
			return false;
		}

		/// <summary>
		/// Tries to get the price amount of specified product.
		/// </summary>
		/// <returns><c>true</c>, if get price amount <c>false</c> otherwise.</returns>
		/// <param name="productId">Product identifier.</param>
		/// <param name="amount">Amount.</param>
		public bool TryGetPriceAmount(string productId, out string amount)
		{
			Log.Info("SamsungStoreModule::TryGetPriceAmount");

			ProductInfo product;
			if (products.TryGetValue(productId, out product))
			{
				// {0:F} uses the current culture and its default decimal count, typically two. For
				// example, 0.99 gives "0.99", or "0,99" in comma cultures, and a bare entry gives
				// "0.00".
				amount = string.Format("{0:F}", product.PriceAmount);
				return true;
			}

			amount = null;
			return false;
		}

		/// <summary>
		/// Tries to get the currency code.
		/// </summary>
		/// <returns><c>true</c>, if get currency code <c>false</c> otherwise.</returns>
		/// <param name="productId">Product identifier.</param>
		/// <param name="code">Code.</param>
		public bool TryGetCurrencyCode(string productId, out string code)
		{
			Log.Info("SamsungStoreModule::TryGetCurrencyCode");

			ProductInfo product;
			if (products.TryGetValue(productId, out product))
			{
				code = product.CurrencyCode;
				return true;
			}

			code = null;
			return false;
		}

		#endregion Setup products

		#region Inner classes and structs

		private enum OperationMode
		{
			TestFailure = -1,
			Production,
			Test
		}

		/// <summary>
		/// Cached store product. The id-and-flag constructor makes a placeholder, while the Java
		/// constructor fills every store field from an inventory entry. Each Update overload
		/// changes only its own fields, so the consumable flag and the store data never overwrite
		/// each other.
		/// </summary>
		private sealed class ProductInfo
		{
			public string ProductId = string.Empty;
			public string Type = string.Empty;
			public string Price = string.Empty;
			public double PriceAmount = 0;
			public string CurrencyCode = string.Empty;
			/// <summary>
			/// Defaults to true, so any product never passed to SetNonconsumables counts as
			/// consumable.
			/// </summary>
			public bool Consumable = true;

			public ProductInfo(string productId, bool consumable)
			{
				ProductId = productId;
				Consumable = consumable;
			}

			public ProductInfo(AndroidJavaObject javaObject)
			{
				Update(javaObject);
			}

			public void Update(bool consumable)
			{
				Consumable = consumable;
			}

			public void Update(AndroidJavaObject javaObject)
			{
				// Fields are read by name from the Java object, so these names must match that
				// object's fields.
				ProductId = javaObject.Get<string>("productId");
				Type = javaObject.Get<string>("type");
				Price = javaObject.Get<string>("price");
				PriceAmount = javaObject.Get<double>("priceAmount");
				CurrencyCode = javaObject.Get<string>("currencyCode");
			}
		}

		/// <summary>
		/// Purchase cache entry. Consumed starts false and only OnConsumeSucceeded sets it.
		/// </summary>
		private class PurchaseInfo : PurchaseArgs
		{
			public PurchaseInfo(AndroidJavaObject javaObject) : base(javaObject)
			{
				Consumed = false;
			}

			public bool Consumed { get; set; }
		}

		/// <summary>
		/// Public so that SamsungStoreValidator can read VerifyUrl, PriceAmount and CurrencyCode
		/// after a type test.
		/// </summary>
		public class PurchaseArgs : IPurchaseArgs
		{
			/// <summary>
			/// Builds args from an id alone, with a null token, no verify URL and no price data.
			/// </summary>
			public PurchaseArgs(string productId)
			{
				ProductId = productId;
				PurchaseToken = null;
				VerifyUrl = null;
				PriceAmount = 0;
				CurrencyCode = null;
				Restored = false;
			}

			public PurchaseArgs(AndroidJavaObject javaObject)
			{
				ProductId = javaObject.Get<string>("productId");
				PurchaseToken = javaObject.Get<string>("purchaseToken");
				VerifyUrl = javaObject.Get<string>("verifyUrl");
				PriceAmount = javaObject.Get<double>("priceAmount");
				CurrencyCode = javaObject.Get<string>("currencyCode");
				Restored = javaObject.Get<bool>("restored");
			}

			public string ProductId { get; set; }
			public string PurchaseToken { get; set; }
			public string VerifyUrl { get; set; }
			public double PriceAmount { get; set; }
			public string CurrencyCode { get; set; }
			public bool Restored { get; set; }
		}

		/// <summary>
		/// Carries only the id, token and restored flag, with no price data, so the validator's
		/// price fields stay unset for it.
		/// </summary>
		public class ConsumeArgs : IPurchaseArgs
		{
			public ConsumeArgs(AndroidJavaObject javaObject)
			{
				ProductId = javaObject.Get<string>("productId");
				PurchaseToken = javaObject.Get<string>("purchaseToken");
				Restored = javaObject.Get<bool>("restored");
			}

			public string ProductId { get; private set; }
			public string PurchaseToken { get; private set; }
			public bool Restored { get; private set; }
		}

		/// <summary>
		/// Receives the proxy's results and works entirely through Module, which Initialize sets
		/// before the GameObject is activated.
		/// </summary>
		private class SamsungStoreComponent : MonoBehaviour
		{
			internal SamsungStoreModule Module { get; set; }

			private void Awake()
			{
				Log.Info("SamsungStoreComponent::Awake");
				// DontDestroyOnLoad on a component applies to its GameObject, which Initialize has
				// already marked the same way.
				UnityEngine.Object.DontDestroyOnLoad(this);
			}

			private void OnDestroy()
			{
				Log.Info("SamsungStoreComponent::OnDestroy");
			}

			private void OnInitializeSucceeded(string message)
			{
				Log.Info("SamsungStoreComponent::OnInitializeSucceeded");
				Module.IsInitialized = true;
			}

			private void OnInitializeFailed(string message)
			{
				Log.Info("SamsungStoreComponent::OnInitializeFailed");
				Module.IsInitialized = false;
			}

			private void OnPurchaseSucceeded(string message)
			{
				Log.Info("SamsungStoreComponent::OnPurchaseSucceeded");

				// message is handed back to the proxy to fetch the matching event object. The
				// using block disposes that Java reference after the handlers return.
				using (var javaObject = Module.javaObject.Call<AndroidJavaObject>("getEventArgs", message))
				{
					var purchase = new PurchaseInfo(javaObject);
					// Stored by token, so a repeated callback for the same token replaces the
					// entry and resets Consumed to false.
					Module.purchases[purchase.PurchaseToken] = purchase;

					Log.Info(string.Format("productId: {0} purchaseToken: {1} restored: {2}",
						purchase.ProductId, purchase.PurchaseToken, purchase.Restored));

					if (Module.PurchaseSucceeded != null)
						Module.PurchaseSucceeded(purchase);
				}
			}

			private void OnPurchaseCancelled(string message)
			{
				Log.Info("SamsungStoreComponent::OnPurchaseCancelled");

				using (var javaObject = Module.javaObject.Call<AndroidJavaObject>("getEventArgs", message))
				{
					var productId = javaObject.Get<string>("productId");

					Log.Info(string.Format("productId: {0}", productId));

					if (Module.PurchaseFailed != null)
						Module.PurchaseFailed(productId);
				}
			}

			private void OnPurchaseOwned(string message)
			{
				Log.Info("SamsungStoreComponent::OnPurchaseOwned");

				using (var javaObject = Module.javaObject.Call<AndroidJavaObject>("getEventArgs", message))
				{
					var productId = javaObject.Get<string>("productId");

					Log.Info(string.Format("productId: {0}", productId));

					// An already-owned product is reported through PurchaseFailed with its id, the
					// same as a cancellation or an error.
					if (Module.PurchaseFailed != null)
						Module.PurchaseFailed(productId);
				}
			}

			private void OnPurchaseFailed(string message)
			{
				Log.Info("SamsungStoreComponent::OnPurchaseFailed");

				using (var javaObject = Module.javaObject.Call<AndroidJavaObject>("getEventArgs", message))
				{
					var productId = javaObject.Get<string>("productId");

					Log.Info(string.Format("productId: {0}", productId));

					if (Module.PurchaseFailed != null)
						Module.PurchaseFailed(productId);
				}
			}

			private void OnConsumeSucceeded(string message)
			{
				Log.Info("SamsungStoreComponent::OnConsumeSucceeded");

				using (var javaObject = Module.javaObject.Call<AndroidJavaObject>("getEventArgs", message))
				{
					var args = new ConsumeArgs(javaObject);

					Log.Info(string.Format("productId: {0} restored: {1}",
						args.ProductId, args.Restored));

					// The token must already be a key in purchases, or the indexer throws
					// KeyNotFoundException. An empty token skips the marking.
					if (!string.IsNullOrEmpty(args.PurchaseToken))
						Module.purchases[args.PurchaseToken].Consumed = true;

					if (Module.ConsumeSucceeded != null)
						Module.ConsumeSucceeded(args);
				}
			}

			private void OnConsumeFailed(string message)
			{
				Log.Info("SamsungStoreComponent::OnConsumeFailed");

				using (var javaObject = Module.javaObject.Call<AndroidJavaObject>("getEventArgs", message))
				{
					var productId = javaObject.Get<string>("productId");

					Log.Info(string.Format("productId: {0}", productId));

					if (Module.ConsumeFailed != null)
						Module.ConsumeFailed(productId);
				}
			}

			private void OnQueryInventorySucceeded(string message)
			{
				Log.Info("SamsungStoreComponent::OnQueryInventorySucceeded");

				// Walks the Java list with size and get(i). Each entry updates or adds a products
				// entry by its productId.
				using (AndroidJavaObject jInventory = Module.javaObject.Call<AndroidJavaObject>("getInventory"))
				{
					int size = jInventory.Call<int>("size");
					Log.Info("SamsungStoreComponent::OnQueryInventorySucceeded received " + size + " entries");
					for (int i = 0; i < size; i++)
					{
						using (AndroidJavaObject jProduct = jInventory.Call<AndroidJavaObject>("get", i))
						{
							var productId = jProduct.Get<string>("productId");
							// For example, 'gold' that was first marked non-consumable keeps
							// Consumable false when its price data arrives here.
							if (Module.products.ContainsKey(productId))
								Module.products[productId].Update(jProduct);
							else
								Module.products[productId] = new ProductInfo(jProduct);
						}
					}
					if (Module.QueryInventorySucceeded != null)
						Module.QueryInventorySucceeded();
				}
			}

			private void OnQueryInventoryFailed(string message)
			{
				Log.Info("SamsungStoreComponent::OnQueryInventoryFailed");
				if (Module.QueryInventoryFailed != null)
					Module.QueryInventoryFailed();
			}

			private void OnQueryPurchasesSucceeded(string message)
			{
				Log.Info("SamsungStoreComponent::OnQueryPurchasesSucceeded");

				using (AndroidJavaObject jPurchases = Module.javaObject.Call<AndroidJavaObject>("getPurchases"))
				{
					int size = jPurchases.Call<int>("size");
					// Each returned purchase is cached and reported through PurchaseSucceeded, one
					// at a time.
					for (int i = 0; i < size; i++)
					{
						using (AndroidJavaObject jProduct = jPurchases.Call<AndroidJavaObject>("get", i))
						{
							var purchase = new PurchaseInfo(jProduct);
							Module.purchases[purchase.PurchaseToken] = purchase;

							Log.Info(string.Format("productId: {0,-30} purchaseToken: {1} restored: {2}",
								purchase.ProductId, purchase.PurchaseToken, purchase.Restored));

							if (Module.PurchaseSucceeded != null)
								Module.PurchaseSucceeded(purchase);
						}
					}
				}

				// Fires once after the loop, even when the list is empty.
				if (Module.RestorePurchasesSucceeded != null)
					Module.RestorePurchasesSucceeded();
			}

			private void OnQueryPurchasesFailed(string message)
			{
				Log.Info("SamsungStoreComponent::OnQueryPurchasesFailed");
				if (Module.RestorePurchasesFailed != null)
					Module.RestorePurchasesFailed();
			}

			private void OnInitialQueryPurchasesSucceeded(string message)
			{
				Log.Info("SamsungStoreComponent::OnInitialQueryPurchasesSucceeded");
				// Caches purchases first and then queries inventory, which sends whatever
				// productIds holds at that moment.
				OnQueryPurchasesSucceeded(message);
				Module.QueryInventory();
			}

			private void OnInitialQueryPurchasesFailed(string message)
			{
				Log.Info("SamsungStoreComponent::OnInitialQueryPurchasesFailed");
				// On failure, inventory is not queried.
				OnQueryPurchasesFailed(message);
			}
		}

		#endregion Inner classes and structs
	}
}
