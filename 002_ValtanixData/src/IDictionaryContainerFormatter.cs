using System.Collections.Generic;

namespace Valtanix.Data
{
	/// <summary>
	/// This interface is required for any <see cref="IDataProvider"/> which requires its formatter to pack
	/// the data into a <see cref="string"/> <see cref="Dictionary{K, V}"/> when loading the
	/// data and unpack it when saving the data
	/// this could also be used to pack the data in any <see cref="object"/> type
	/// </summary>
	public interface IDictionaryContainerFormatter
	{
		/// <summary>
		/// Push all data in a dictionary as <see cref="string"/> to fill a data formatter for saving
		/// </summary>
		/// <param name="data"></param>
		void PushAllData(Dictionary<string, string> data);

		/// <summary>
		/// Push selected data in a dictionary as <see cref="string"/> to fill a data formatter for saving
		/// </summary>
		/// <param name="data"></param>
		void PushSelectedData(Dictionary<string, string> data);

		/// <summary>
		/// Push a specific data value as <see cref="string"/> with the container key to fill a data formatter for saving
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		void PushData(string key, string value);

		/// <summary>
		/// Pull all the data as a dictionary with <see cref="string"/> keys and <see cref="string"/> values, given form the data formatter fore loading
		/// </summary>
		/// <returns></returns>
		Dictionary<string, string> PullAllData();

		/// <summary>
		/// Pull the data as a <see cref="string"/> from the data formatter given a specific container key
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		string PullData(string key);
	}

	/// <summary>
	/// This interface is required by <see cref="IDataProvider"/>s that require its formatter to use
	/// a dictionary of <see cref="ISmartPropertyContainer"/> keys with <see cref="string"/> values to save in and
	/// load data from
	/// </summary>
	public interface IDictionaryProviderFormatter : IFormatter
	{

		/// <summary>
		/// Give all the data as a dictionary with <see cref="string"/> keys and <see cref="string"/> values for saving
		/// </summary>
		/// <param name="data"></param>
		void SetAllData(Dictionary<string, string> data);

		/// <summary>
		/// Give selected data as a dictionary with <see cref="string"/> keys and <see cref="string"/> values for saving
		/// </summary>
		/// <param name="data"></param>
		void SetSelectedData(Dictionary<string, string> data);

		/// <summary>
		/// Give specific data as a <see cref="string"/> with the container key for saving
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		void SetData(string key, string value);

		/// <summary>
		/// Get all the data as a dictionary with <see cref="string"/> keys and <see cref="string"/> values for loading
		/// </summary>
		/// <returns></returns>
		Dictionary<string, string> GetAllData();

		/// <summary>
		/// Get the data as a <see cref="string"/> given a specific container key
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		string GetData(string key);
	}
}
