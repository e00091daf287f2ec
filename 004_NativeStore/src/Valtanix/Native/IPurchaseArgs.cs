namespace Valtanix.Native
{
	/// <summary>
	/// What a store reports of one purchase.
	/// </summary>
	public interface IPurchaseArgs
	{
		string ProductId { get; }
		string PurchaseToken { get; }
		bool Restored { get; }
	}
}
