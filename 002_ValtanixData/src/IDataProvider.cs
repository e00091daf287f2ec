using Valtanix;
using System;
using System.Collections.Generic;

namespace Valtanix.Data
{
	/// <summary>
	/// This is the basic interface for data <see cref="IFormatter"/>s to load/save data
	/// </summary>
	public interface IDataProvider
	{
		#region EventHandlers

		/// <summary>
		/// Called after the completed data update
		/// </summary>
		event Action DataUpdated;

		/// <summary>
		/// Called after updates to specific properties, with the properties name passed
		/// </summary>
		event Action<string> PropertyDataUpdated;

		/// <summary>
		/// Called in the case of a data update conflict, meaning that the data was updated by another instance of the same app
		/// provides the IDataProvider itself, an update and cancel callback
		/// </summary>
		event Action<IDataProvider, Action, Action> DataUpdateConflict;

		#endregion EventHandlers

		#region Properties

		/// <summary>
		/// Is the <see cref="IDataProvider"/>  initialized
		/// </summary>
		bool IsInitialized { get; }

		/// <summary>
		/// Is the <see cref="IDataProvider"/>  Available to load or save data
		/// </summary>
		bool IsAvailable { get; }

		/// <summary>
		/// The <see cref="IFormatter"/> instance in an unknown type to support packing its data into string or serialized object 
		/// </summary>
		object FormatterObject { get; set; }

		/// <summary>
		/// The data identifier string used to set the data's primary key (could be used to assign a profile name)
		/// </summary>
		string DataIdentifier { get; set; }

		/// <summary>
		/// The serialization format to use to serialize and deserialize the data
		/// </summary>
		SerializationFormat SerializationFormat { get; set; }

		#endregion Properties


		#region Methods

		/// <summary>
		/// Initialize the <see cref="IDataProvider"/> and do not save less the initialization is done, callback with an success/fail flag
		/// </summary>
		/// <param name="callback"></param>
		void Initialize(Action<bool> callback);

		/// <summary>
		/// Undoes what Initialize set up, so the provider reports IsInitialized as false until
		/// Initialize is called again.
		/// </summary>
		void Deinitialize();

		/// <summary>
		/// Switch the <see cref="DataIdentifier"/> when changed, and reload all data only if the data identifier is new
		/// </summary>
		/// <param name="profileIdentifier"></param>
		void SwitchProfile(string profileIdentifier);

		/// <summary>
		/// Load all data found in the current formatter without the need to know the keys
		/// </summary>
		void LoadAll();

		/// <summary>
		/// Load all the data of a specific <see cref="ISmartPropertyContainer"/> key
		/// </summary>
		/// <param name="key"></param>
		void Load(string key);

		/// <summary>
		/// Asks whether saving is possible right now and reports the answer through the callback.
		/// Saving should not be attempted before initialization has finished and reported success.
		/// </summary>
		void CanSave(Action<bool> callback);

		/// <summary>
		/// Save all the data of the current <see cref="IFormatter"/> and its <see cref="ISmartProperty"/>s
		/// </summary>
		void SaveAll(Action<bool> callback);

		/// <summary>
		/// Save the data of a list of keys
		/// </summary>
		void SaveProperties(IEnumerable<string> keys, Action<bool> callback);

		/// <summary>
		/// Save the data of a specific key, which in this case is a <see cref="ISmartProperty"/>
		/// </summary>
		/// <param name="key"></param>
		void SaveProperty(string key, Action<bool> callback);

		/// <summary>
		/// Reset all the data
		/// </summary>
		void DeleteAll();

		/// <summary>
		/// Delete the data of a specific key, which can be a <see cref="ISmartProperty"/> or its parent <see cref="ISmartPropertyContainer"/>,
		/// which contains all the its properties data
		/// </summary>
		/// <param name="key"></param>
		void Delete(string key);

		#endregion Methods
	}

	#region Interfaces

	/// <summary>
	/// Typed form of IDataProvider for a provider bound to one IFormatter type, so callers can
	/// reach the formatter without casting FormatterObject.
	/// </summary>
	public interface IDataProvider<T> : IDataProvider where T : IFormatter
	{
		/// <summary>
		/// The same formatter that FormatterObject exposes untyped. Any type used here must
		/// implement IFormatter.
		/// </summary>
		T Formatter { get; set; }
	}

	#endregion Interfaces
}
