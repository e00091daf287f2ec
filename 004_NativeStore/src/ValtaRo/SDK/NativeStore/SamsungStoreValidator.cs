/*
 * Validates store purchases against a remote server from a coroutine, makes up to two network
 * attempts, and reports through ValidatePurchaseSucceeded or ValidatePurchaseFailed. The request
 * is a JSON body with the product, purchase token, configuration id and a random salt. For
 * SamsungStoreModule.PurchaseArgs it also carries price and verification data. A response is
 * accepted only when its last 256 bytes are an RSA SHA-256 signature over the preceding JSON and
 * that JSON echoes the same salt.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Valtanix;
using Valtanix.Serialization.Json;
using Valtanix.Native;
using PM.Utils;


namespace ValtaRo.SDK.NativeStore
{
	public sealed class SamsungStoreValidator
	{
		public sealed class ValidatePurchaseArgs : IPurchaseArgs
		{
			public ValidatePurchaseArgs(IPurchaseArgs args, bool sandboxEnabled = false)
			{
				ProductId = args.ProductId;
				PurchaseToken = args.PurchaseToken;
				// Stays "0" unless a signed server response supplies a value.
				BaseCost = "0";
				Restored = args.Restored;
				SandboxEnabled = sandboxEnabled;
			}

			public string ProductId { get; set; }
			public string PurchaseToken { get; set; }
			public bool Restored { get; set; }
			public string BaseCost { get; set; }
			public bool SandboxEnabled { get; set; }
		}

		private const string SERVER_URL = "https://iap-validation.example/iap/samsung/v1/";
		/// <summary>
		/// Counts all tries, the first included. Attempt 0 failing retries as attempt 1, and a
		/// failure there raises ValidatePurchaseFailed. A response that fails validation is never
		/// retried.
		/// </summary>
		private const int MAX_ATTEMPTS = 2;
		/// <summary>
		/// Byte length of the signature appended to the response body, which is the signature size
		/// of a 2048-bit RSA key.
		/// </summary>
		private const int SIGNATURE_LENGTH = 256;

		public event Action<ValidatePurchaseArgs> ValidatePurchaseSucceeded;
		public event Action<ValidatePurchaseArgs> ValidatePurchaseFailed;

		public void ValidatePurchase(IPurchaseArgs args)
		{
			Core.MonoBehaviourHost.StartCoroutine(ProcessValidation(args, 0));
		}

		private IEnumerator ProcessValidation(IPurchaseArgs args, int attempt)
		{
			Log.Info("SamsungStoreValidator::ProcessValidation");
			string salt;
			// Passing a body makes this a POST. Each attempt builds its own payload, so a retry is
			// checked against its own new salt.
			WWW www = new WWW(SERVER_URL, GetPayload(args, out salt));
			yield return www;
			if (!www.isDone || www.error != null)
			{
				Log.Info("SamsungStoreValidator::ProcessValidation Attempt " + attempt + " returned error: " + www.error);
				attempt++;
				if (attempt < MAX_ATTEMPTS)
					Core.MonoBehaviourHost.StartCoroutine(ProcessValidation(args, attempt));
				else if (ValidatePurchaseFailed != null)
					ValidatePurchaseFailed(new ValidatePurchaseArgs(args));
			}
			else
			{
				ProcessResponse(www, args, salt, attempt);
			}
		}

		private byte[] GetPayload(IPurchaseArgs args, out string salt)
		{
			salt = PMUtils.RandomString(20);

			var jsonDict = new Dictionary<string, object>
			{
				{"productID", args.ProductId },
				{"purchaseID", args.PurchaseToken },
				{"configID", PluginManager.GetParameter("PM_IAP_VER_ID")},
				{"salt", salt }
			};

			SamsungStoreModule.PurchaseArgs purchaseArgs = args as SamsungStoreModule.PurchaseArgs;
			if (purchaseArgs != null)
			{
				if (!string.IsNullOrEmpty(purchaseArgs.VerifyUrl))
					jsonDict["verifyURL"] = purchaseArgs.VerifyUrl;
				// Formatted with the current culture. For example, 'gem_pack' at 1.99 gives
				// "gem_pack:1.99", and the response's base_cost is read back in the same id:amount
				// form.
				jsonDict["base_cost"] = string.Format("{0}:{1}", args.ProductId, purchaseArgs.PriceAmount);
				jsonDict["currency"] = purchaseArgs.CurrencyCode;
			}

			// Added to every request, including args that are not PurchaseArgs.
			jsonDict["country"] = PluginManager.GetDeviceLocalization();

			var payload = Json.SerializeToString(jsonDict);
			return Encoding.UTF8.GetBytes(payload);
		}

		private void ProcessResponse(WWW www, IPurchaseArgs args, string salt, int attempt)
		{
			Dictionary<string, object> responseDict;

			if (ValidateResponse(www.bytes, salt, out responseDict))
			{
				Log.Info("SamsungStoreValidator::ProcessResponse Attempt " + attempt + " succeeded");

				if (ValidatePurchaseSucceeded != null)
				{
					var eventArgs = new ValidatePurchaseArgs(args);
					// Takes the part after the first colon, so "gem_pack:1.99" gives "1.99". A
					// null or colon-free value leaves "0", but the key itself must be present or
					// the indexer throws.
					var split = ((responseDict["base_cost"] as string) ?? string.Empty).Split(':');
					if (split.Length > 1)
						eventArgs.BaseCost = split[1];
					ValidatePurchaseSucceeded(eventArgs);
				}
			}
			else
			{
				Log.Info("SamsungStoreValidator::ProcessResponse Attempt " + attempt + " failed at response validation");

				if (ValidatePurchaseFailed != null)
					ValidatePurchaseFailed(new ValidatePurchaseArgs(args));
			}
		}

		private bool ValidateResponse(byte[] data, string salt, out Dictionary<string, object> jsonDict)
		{
			// A response no longer than the signature is rejected outright. For example, 300 bytes
			// gives offset 44: bytes 0–43 are the JSON and bytes 44–299 the signature.
			if (data.Length > SIGNATURE_LENGTH)
			{
				string pubKey = "123";
				// The verification key is chosen from StoreKitSecrets.PubKeys by the PM_IAP_VER_ID
				// parameter.
				if (StoreKitSecrets.PubKeys.ContainsKey(PluginManager.GetParameter("PM_IAP_VER_ID")))
					pubKey = StoreKitSecrets.PubKeys[PluginManager.GetParameter("PM_IAP_VER_ID")];

				int offset = data.Length - SIGNATURE_LENGTH;
				byte[] chunk = data.Take(offset).ToArray();
				byte[] chunkSignature = data.Skip(offset).ToArray();

				if (PMSecurityUtils.VerifyRSADataWithSHA256(chunk, chunkSignature, pubKey))
				{
					jsonDict = Json.DeserializeFromString<Dictionary<string, object>>(Encoding.UTF8.GetString(chunk));

					object body;
					// The salt must match the one sent with this attempt, so a signed response to
					// a different request is not accepted.
					return jsonDict.TryGetValue("salt", out body) && salt.Equals(body as string);
				}
			}

			jsonDict = null;
			return false;
		}
	}
}
