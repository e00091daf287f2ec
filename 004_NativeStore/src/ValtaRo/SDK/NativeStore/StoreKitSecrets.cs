using System.Collections.Generic;

namespace ValtaRo.SDK.NativeStore
{
	/// <summary>
	/// The validation server's public keys (base64 X.509) by PM_IAP_VER_ID. None ships with the
	/// code.
	/// </summary>
	public static class StoreKitSecrets
	{
		public static readonly IReadOnlyDictionary<string, string> PubKeys = new Dictionary<string, string>();
	}
}
