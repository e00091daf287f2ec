namespace Valtanix.Data
{
	/// <summary>
	/// This interface is required for any <see cref="IDataProvider"/> which requires its formatter to pack
	/// the data into a <see cref="string"/> when loading the
	/// data and unpack it when saving the data
	/// this could also be used to pack the data in any <see cref="object"/> type
	/// </summary>
	public interface IStringContainerFormatter
	{
		/// <summary>
		/// Push the data as a <see cref="string"/> into a container named with the container key to fill a data formatter for saving
		/// </summary>
		/// <param name="data"></param>
		/// <param name="dataIdentifier"></param>
		void PushData(string data, string dataIdentifier);

		/// <summary>
		/// Pull the data as a <see cref="string"/> from a container named with the container key from a data formatter for loading
		/// </summary>
		string PullData();
	}
}
