/*
 * Backs the key-tracking provider with Unity PlayerPrefs strings. It always reports itself
 * available and able to save. Every Persist variant ignores which keys were named, calls
 * PlayerPrefs.Save to write all pending changes, and then reports success to the callback if one
 * is given.
 */
using System;
using System.Collections.Generic;

namespace Valtanix.Data
{
	public class PlayerPrefsDataProvider : KeysStoringDictionaryDataProvider
	{
		#region Overrides of DictionaryDataProvider

		public override bool IsAvailable
		{
			get { return true; }
		}

		public override void CanSave(Action<bool> callback)
		{
			if (callback != null)
			{
				callback(true);
			}
		}

		protected override string GetString(string key)
		{
			// PlayerPrefs.GetString returns an empty string for a missing key, which the key-list
			// loader treats as no keys.
			return UnityEngine.PlayerPrefs.GetString(key);
		}

		protected override void SetString(string key, string value)
		{
			UnityEngine.PlayerPrefs.SetString(key, value);
		}

		protected override void DeleteKey(string key)
		{
			UnityEngine.PlayerPrefs.DeleteKey(key);
		}

		protected override void PersistAll(Action<bool> callback)
		{
			UnityEngine.PlayerPrefs.Save();
			if (callback != null)
			{
				callback(true);
			}
		}

		protected override void PersistSelectedKeys(IEnumerable<string> keys, Action<bool> callback)
		{
			PersistAll(callback);
		}

		protected override void PersistKey(string key, Action<bool> callback)
		{
			PersistAll(callback);
		}
		#endregion
	}
}
