using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valtanix.Data.Config
{
	/// <summary>
	/// The data library's settings asset: its containers, the default one, the internal one that
	/// keeps the profile list, and the predefined profiles.
	/// </summary>
	[Serializable]
	public class DataConfig : ScriptableObject
	{
		public string defaultDataContainerKey;
		public List<DataContainerConfig> dataContainers = new List<DataContainerConfig>();
		public string internalContainerKey;
		public List<ProfileConfig> profiles = new List<ProfileConfig>();
	}

	[Serializable]
	public class DataContainerConfig
	{
		public string key;
		public string uniqueDataIdentifier;
		public SavingMode savingMode;
		public bool enableSaveBatching;
		public float saveBatchingDuration;
		public bool serializeOnThread;
		/// <summary>
		/// Every storing setup the container has had, oldest first; the last one is current.
		/// </summary>
		public List<DataStoringConfig> storingConfigHistory = new List<DataStoringConfig>();
		public List<PropertyConfig> propertiesConfigs = new List<PropertyConfig>();
		public List<GeneratedPropertiesConfig> generatedPropertiesConfigs = new List<GeneratedPropertiesConfig>();

		public DataStoringConfig CurrentDataStoringConfig
		{
			get { return storingConfigHistory[storingConfigHistory.Count - 1]; }
		}
	}

	[Serializable]
	public class DataStoringConfig
	{
		public string providerTypeName;
		public string formatterTypeName;
		public SerializationFormat serializationFormat;
		public bool enableProfileSupport;
	}

	[Serializable]
	public class PropertyConfig
	{
		public string key;
		/// <summary>
		/// Type names of the ISmartPropertyConverter classes, one per format version.
		/// </summary>
		public List<string> converters = new List<string>();
	}

	[Serializable]
	public class GeneratedPropertiesConfig
	{
		public List<PropertyConfig> propertiesConfig = new List<PropertyConfig>();
	}

	[Serializable]
	public class ProfileConfig
	{
		public string key;
	}
}
