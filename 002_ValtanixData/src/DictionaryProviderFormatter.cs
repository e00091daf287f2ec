/*
 * Holds string data in one dictionary; SetAllData and GetAllData pass that dictionary by reference
 * rather than copying it, and GetData returns null for a missing key.
 */
using System.Collections.Generic;

namespace Valtanix.Data
{
	public class DictionaryProviderFormatter : IDictionaryProviderFormatter
	{
		protected Dictionary<string, string> cache = new Dictionary<string, string>();

		#region Implementation of IFormatter

		public void SetAllData(Dictionary<string, string> data)
		{
			cache = data;
		}

		public void SetSelectedData(Dictionary<string, string> data)
		{
			foreach (var pair in data)
			{
				cache[pair.Key] = pair.Value;
			}
		}

		public void SetData(string key, string value)
		{
			cache[key] = value;
		}

		public Dictionary<string, string> GetAllData()
		{
			return cache;
		}

		public string GetData(string key)
		{
			string value;
			cache.TryGetValue(key, out value);
			return value;
		}
		#endregion
	}
}
