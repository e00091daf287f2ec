/*
 * Registry of every live property, keyed by name, that decides which data container each one
 * belongs to. A property's container comes first from the data config, where any container listing
 * the key wins, and otherwise from the requested or default container key. New entries start with
 * the default value and a version equal to the number of configured converters, and are announced
 * through PropertyCreated. Loaded entries arrive through SetPropertyData and are merged into any
 * existing instance. Asking for an existing key with a different type or container only logs an
 * error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valtanix.Data.Config;
using Object = UnityEngine.Object;

namespace Valtanix.Data
{
	internal class Properties
	{
		/// <summary>
		/// Both events start with an empty delegate, so they can be raised without a null check.
		/// </summary>
		public event Action<PropertyData> PropertyCreated = delegate {};
		public event Action<PropertyData> PropertyRemoved = delegate {};

		public Dictionary<string, PropertyData> PropertyData { get; private set; }

		private DataConfig dataConfig;

		public Properties()
		{
			PropertyData = new Dictionary<string, PropertyData>();
		}

		public void Initialize(DataConfig dataConfiguration)
		{
			// Without a config, no property has a configured container and the default container
			// key is null.
			dataConfig = dataConfiguration;
		}

		public SmartProperty<T> GetProperty<T>(string key)
		{
			return GetProperty(key, default(T));
		}

		public SmartProperty<T> GetProperty<T>(string key, T defaultValue)
		{
			string dataContainerKey = GetDefaultDataContainerKey();
			return GetPropertyInternal(key, defaultValue, dataContainerKey);
		}

		public SmartProperty<T> GetProperty<T>(string key, string dataContainerKey)
		{
			return GetProperty(key, default(T), dataContainerKey);
		}

		public SmartProperty<T> GetProperty<T>(string key, T defaultValue, string dataContainerKey)
		{
			return GetPropertyInternal(key, defaultValue, dataContainerKey);
		}

		private SmartProperty<T> GetPropertyInternal<T>(string key, T defaultValue, string dataContainerKey)
		{
			var propertyData = GetPropertyData(key);

			// If property is not available, create new instance
			if (propertyData == null)
			{
				// Look for container key and check configs converter count
				PropertyConfig propertyConfig;
				// Configured containers are checked before the requested key, so the config
				// overrides whatever the caller asked for.
				var container = TryGetPropertyConfig(key, out propertyConfig);
				// If property has no configured container, use the requested one
				if (container == null)
				{
					container = GetDataContainerConfig(dataContainerKey);
					if (container == null)
					{
						Log.ErrorFormat("Attempting to GetProperty '{0}' from data container '{1}', but '{1}' is not valid data container. Property will not be saved.", key, dataContainerKey);
						// A null container key is stored, so the property exists in memory but is
						// not tied to any container.
						dataContainerKey = null;
					}
				}
				else
				{
					if (dataContainerKey != null)
					{
						Log.WarningFormat("Trying to get property '{0}' from container '{1}', but it is configured in Data Config with container '{2}'. Container '{2}' will be used for this property.", key, dataContainerKey, container.key);
					}
					dataContainerKey = container.key;
				}

				// The version is the configured converter count, e.g. two converters give version
				// 2, and it is 0 when the property or its converters are not configured.
				propertyData = CreatePropertyData(key, dataContainerKey, defaultValue, (uint)(propertyConfig?.converters?.Count ?? 0));
			}

			// An entry with no request key, such as a temporary one, takes the first container
			// requested here; an entry that already has one is only checked against it.
			if (string.IsNullOrEmpty(propertyData.RequestDataContainerKey))
			{
				propertyData.RequestDataContainerKey = dataContainerKey;

				if (!string.IsNullOrEmpty(propertyData.LoadingDataContainerKey) && propertyData.RequestDataContainerKey != propertyData.LoadingDataContainerKey)
				{
					Log.InfoFormat("Changing container for property '{0}' from '{1}' to '{2}' based on request change.", propertyData.Key, propertyData.LoadingDataContainerKey, propertyData.RequestDataContainerKey);
				}
			}
			else
			{
				// The raw requested key is compared, not the configured one, so a configured
				// property requested again under a different container logs an error each time.
				ValidatePropertyDataContainer(propertyData, dataContainerKey);
			}

			return GetSmartPropertyFromPropertyData<T>(key, propertyData);
		}

		public SmartProperty<T> GetTemporaryProperty<T>(string key)
		{
			return GetTemporaryProperty(key, default(T));
		}

		public SmartProperty<T> GetTemporaryProperty<T>(string key, T defaultValue)
		{
			var propertyData = GetPropertyData(key);
			if (propertyData == null)
			{
				// Temporary properties get no container and version 0, and an existing entry is
				// returned whatever its container.
				propertyData = CreatePropertyData(key, null, defaultValue, 0U);
			}
			return GetSmartPropertyFromPropertyData<T>(key, propertyData);
		}

		private PropertyData GetPropertyData(string key)
		{
			PropertyData propertyData;
			PropertyData.TryGetValue(key, out propertyData);
			return propertyData;
		}

		private void ValidatePropertyDataContainer(PropertyData propertyData, string dataContainerKey)
		{
			if (propertyData.CurrentDataContainerKey != dataContainerKey)
			{
				Log.ErrorFormat("You are trying to access property '{0}' from two different data containers: '{1}' and '{2}'. This is not supported. Call either GetProperty or GetTemporaryProperty for one property key.", propertyData.Key, propertyData.CurrentDataContainerKey, dataContainerKey);
			}
		}

		private string GetDefaultDataContainerKey()
		{
			return dataConfig == null ? null : dataConfig.defaultDataContainerKey;
		}

		public bool RemoveProperty(string key)
		{
			PropertyData propertyData;
			if (!PropertyData.TryGetValue(key, out propertyData))
			{
				return false;
			}

			PropertyData.Remove(key);
			// The event fires after removal, so handlers no longer find the key.
			PropertyRemoved(propertyData);

			return true;
		}

		public bool ContainsPropertyKey(string key)
		{
			return PropertyData.ContainsKey(key);
		}

		public Type GetPropertyType(string key)
		{
			PropertyData propertyData;
			if (PropertyData.TryGetValue(key, out propertyData))
			{
				return propertyData.Property.GetType();
			}
			return null;
		}

		public Type GetPropertyValueType(string key)
		{
			PropertyData propertyData;
			if (PropertyData.TryGetValue(key, out propertyData))
			{
				return propertyData.Property.GetType().GetGenericArguments().FirstOrDefault();
			}
			return null;
		}

		private SmartProperty<T> GetSmartPropertyFromPropertyData<T>(string key, PropertyData propertyData)
		{
			var property = propertyData.Property as SmartProperty<T>;
			// A type mismatch returns null after logging, e.g. asking for a string property when
			// the entry holds SmartProperty<int>.
			if (property == null)
			{
				Log.ErrorFormat("Property with Key '{0}' was already created with different type '{1}'.", key, propertyData.Property.GetType());
			}
			return property;
		}

		private PropertyData CreatePropertyData<T>(string key, string dataContainer, T defaultValue, uint version)
		{
			Log.InfoFormat("Create Property data '{0}' with default value '{1}', Data Container '{2}', version '{3}'", key, defaultValue, dataContainer, version);
			var propertyData = new PropertyData
			{
				Key = key,
				RequestDataContainerKey = dataContainer,
				LoadingDataContainerKey = dataContainer,
				Version = version,
				Property = new SmartProperty<T>
				{
					Value = defaultValue
				}
			};
			PropertyData[key] = propertyData;
			PropertyCreated(propertyData);
			return propertyData;
		}

		public void SetPropertyData(PropertyData propertyData)
		{
			Log.InfoFormat("Set Property data '{0}' in Data Container '{1}'", propertyData.Key, propertyData.CurrentDataContainerKey);
			PropertyData existingPropertyData;
			if (!PropertyData.TryGetValue(propertyData.Key, out existingPropertyData))
			{
				// A new key is stored as given and, unlike CreatePropertyData, raises no
				// PropertyCreated.
				PropertyData[propertyData.Key] = propertyData;
			}
			else
			{
				// An existing entry keeps its SmartProperty instance, so holders of it see the
				// loaded value; its request key is left as it was.
				existingPropertyData.Property.Value = propertyData.Property.Value;
				existingPropertyData.LoadingDataContainerKey = propertyData.LoadingDataContainerKey;
			}
		}

		public DataContainerConfig TryGetPropertyConfig(string key, out PropertyConfig propertyConfig)
		{
			propertyConfig = null;

			if (dataConfig == null || dataConfig.dataContainers == null)
			{
				return null;
			}

			foreach (var dataContainerConfig in dataConfig.dataContainers)
			{
				// A container's explicit property configs are searched before its generated ones,
				// and the first container with a match is returned; when nothing matches, the out
				// value ends as null.
				propertyConfig = dataContainerConfig.propertiesConfigs.FirstOrDefault(pc => pc.key == key);
				if (propertyConfig == null)
				{
					// Look in generated properties configs
					foreach (var generatedPropertiesConfig in dataContainerConfig.generatedPropertiesConfigs)
					{
						propertyConfig = generatedPropertiesConfig.propertiesConfig.FirstOrDefault(pc => pc.key == key);
						if (propertyConfig != null)
						{
							break;
						}
					}
				}

				if (propertyConfig != null)
				{
					return dataContainerConfig;
				}
			}

			return null;
		}

		private DataContainerConfig GetDataContainerConfig(string dataContainerKey)
		{
			if (dataConfig != null && dataConfig.dataContainers != null && dataConfig.dataContainers.Count > 0)
			{
				return dataConfig.dataContainers.FirstOrDefault(dc => dc.key == dataContainerKey);
			}
			return null;
		}
	}
}
