/*
 * Exposes the inherited string cache through IDictionaryContainerFormatter by forwarding each Push
 * method to the matching Set method and each Pull method to the matching Get method, so both
 * interfaces read and write one dictionary.
 */
using System.Collections.Generic;

namespace Valtanix.Data
{
	public class DictionaryContainerFormatter : DictionaryProviderFormatter, IDictionaryContainerFormatter
	{
		#region Implementation of IDictionaryContainerFormatter

		void IDictionaryContainerFormatter.PushAllData(Dictionary<string, string> data)
		{
			SetAllData(data);
		}

		void IDictionaryContainerFormatter.PushSelectedData(Dictionary<string, string> data)
		{
			SetSelectedData(data);
		}

		void IDictionaryContainerFormatter.PushData(string key, string value)
		{
			SetData(key, value);
		}

		Dictionary<string, string> IDictionaryContainerFormatter.PullAllData()
		{
			return GetAllData();
		}

		string IDictionaryContainerFormatter.PullData(string key)
		{
			return GetData(key);
		}
		#endregion
	}
}
