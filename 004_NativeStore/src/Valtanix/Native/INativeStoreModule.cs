using System;
using System.Collections.Generic;

namespace Valtanix.Native
{
	/// <summary>
	/// A native in-app store: initialization, inventory, purchases and their consumption.
	/// </summary>
	public interface INativeStoreModule
	{
		event Action InitPurchasesSucceeded;
		event Action InitPurchasesFailed;
		event Action QueryInventorySucceeded;
		event Action QueryInventoryFailed;
		event Action RestorePurchasesSucceeded;
		event Action RestorePurchasesFailed;
		event Action<IPurchaseArgs> PurchaseSucceeded;
		event Action<string> PurchaseFailed;
		event Action<IPurchaseArgs> ConsumeSucceeded;
		event Action<string> ConsumeFailed;

		bool IsOperationInProgress { get; }
		bool IsInitialized { get; }

		void Initialize();
		void Deinitialize();
		void QueryInventory();
		void RestorePurchases();
		void RestorePurchases(bool shouldConsume);
		void Purchase(string productId);
		bool IsPurchased(string productId);
		void Consume(string productId);
		void ConsumeAll();
		void SetProductIds(IEnumerable<string> ids);
		void SetNonconsumables(IEnumerable<string> nonconsumables);
		bool IsConsumable(string productId);
		int GetProductCount();
		bool TryGetPrice(string productId, out string price);
		bool TryGetPriceAmount(string productId, out string amount);
		bool TryGetCurrencyCode(string productId, out string code);
	}
}
