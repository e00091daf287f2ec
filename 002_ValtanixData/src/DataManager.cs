/*
 * Builds the shared property store and one controller for each configured container, and relays
 * the controllers' format-error and conflict events. Reads go to Properties; saves and deletes go
 * to the controller of the property's current container. Initialize must run before any other
 * call, and it sets up profiles only after every controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valtanix.Data.Config;

namespace Valtanix.Data
{
	/// <summary>
	/// The data library's front: one controller per configured container over a shared
	/// Properties store. Each call goes to the controller whose key is the property's container.
	/// </summary>
	public class DataManager
	{
		public event Action<string> DataFormatError;
		public event DataConflictDelegate DataConflict;

		private readonly Properties properties = new Properties();
		private readonly List<DataContainerController> controllers = new List<DataContainerController>();

		public Profiles Profiles { get; private set; }

		public void Initialize(DataConfig dataConfig)
		{
			// Properties receives the config even when it is null; in that case only the container
			// loop is skipped, and Profiles receives null for both arguments.
			properties.Initialize(dataConfig);
			if (dataConfig != null)
			{
				foreach (DataContainerConfig containerConfig in dataConfig.dataContainers)
				{
					var controller = new DataContainerController(containerConfig, properties);
					// Each handler reads the manager's event when it fires, so subscribers added
					// after Initialize still receive controller events.
					controller.DataFormatError += key => DataFormatError?.Invoke(key);
					controller.DataConflict += (key, current, alternative, useCurrent, useAlternative) =>
						DataConflict?.Invoke(key, current, alternative, useCurrent, useAlternative);
					controllers.Add(controller);
					// Each controller is initialized as soon as it is built, in config order,
					// before the next one exists.
					controller.Initialize();
				}
			}

			Profiles = new Profiles();
			Profiles.Initialize(dataConfig?.profiles, dataConfig?.internalContainerKey);
		}

		public SmartProperty<T> GetProperty<T>(string key)
		{
			return properties.GetProperty<T>(key);
		}

		public SmartProperty<T> GetProperty<T>(string key, T defaultValue)
		{
			return properties.GetProperty(key, defaultValue);
		}

		public SmartProperty<T> GetProperty<T>(string key, string dataContainerKey)
		{
			return properties.GetProperty<T>(key, dataContainerKey);
		}

		public SmartProperty<T> GetProperty<T>(string key, T defaultValue, string dataContainerKey)
		{
			return properties.GetProperty(key, defaultValue, dataContainerKey);
		}

		public SmartProperty<T> GetTemporaryProperty<T>(string key)
		{
			return properties.GetTemporaryProperty<T>(key);
		}

		public SmartProperty<T> GetTemporaryProperty<T>(string key, T defaultValue)
		{
			return properties.GetTemporaryProperty(key, defaultValue);
		}

		public void SaveProperty(string key)
		{
			PropertyData propertyData;
			if (properties.PropertyData.TryGetValue(key, out propertyData))
			{
				// A key the store does not know, or one whose container has no controller, is
				// ignored without a message.
				GetController(propertyData.CurrentDataContainerKey)?.SaveProperty(propertyData, false, null);
			}
		}

		public void Save(string containerKey)
		{
			// An unknown container key does nothing, and the same holds for DeleteAllProperties.
			GetController(containerKey)?.FilterAndSaveProperties(true, null);
		}

		public void DeleteProperty(string key)
		{
			PropertyData propertyData;
			if (properties.PropertyData.TryGetValue(key, out propertyData))
			{
				GetController(propertyData.CurrentDataContainerKey)?.DeleteProperty(key);
			}
		}

		public void DeleteAllProperties(string containerKey)
		{
			GetController(containerKey)?.DeleteAllProperties();
		}

		public void SwitchProfile(string profileKey)
		{
			// An unknown profile logs a warning and leaves every container on its current profile.
			Profile profile = Profiles.GetProfile(profileKey);
			if (profile == null)
			{
				Log.WarningFormat("Profile '{0}' does not exist.", profileKey);
				return;
			}

			foreach (DataContainerController controller in controllers)
			{
				// Every controller switches to the same profile identifier, in config order.
				controller.SwitchProfile(profile.dataIdentifier);
			}
		}

		private DataContainerController GetController(string containerKey)
		{
			// If two containers share a key, the first one in config order is used.
			return controllers.FirstOrDefault(c => c.Key == containerKey);
		}
	}
}
