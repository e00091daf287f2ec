/*
 * Connects one configured data container to the shared Properties collection. It builds the
 * container from the formatter named in the config, falling back to a default container, loads the
 * stored data into Properties and keeps it saved according to the saving mode. Call the
 * constructor and then Initialize, which sets up the save batcher, creates the container, hooks
 * the save triggers and starts container initialization. Loading happens in
 * OnDataContainerInitialized, which can run later, and it also migrates data from earlier storing
 * configs and upgrades old property formats through converters. Saves go through the batcher when
 * batching is enabled. Otherwise they go straight to the container once CanSaveProperties passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valtanix.Data.Config;
using Valtanix.Utility;

namespace Valtanix.Data
{
    internal class DataContainerController
    {
        public event Action<DataContainerController> InitializationSucceeded;
        public event Action<DataContainerController> InitializationFailed;
        public event Action<string> DataFormatError;
        public event DataConflictDelegate DataConflict;

        private DataContainer dataContainer;
        private readonly DataContainerConfig dataContainerConfig;
        private readonly Properties properties;
        /// <summary>
        /// True only while SetProperties copies loaded data into Properties. Saves and deletes
        /// requested during that window are refused, so change events raised by the load itself
        /// write nothing.
        /// </summary>
        private bool isSettingProperties;
        /// <summary>
        /// Set when a load from the container fails to deserialize. Nothing in this class clears
        /// it, so after that IsInitialized is false and every save is refused.
        /// </summary>
        private bool isDataCorrupted;
        /// <summary>
        /// Holds the saving mode the save handlers were attached for. UpdateConfigSettings compares
        /// it with the config to decide whether to reattach them.
        /// </summary>
        private SavingMode currentSavingMode;
        /// <summary>
        /// Starts as null, so a first SwitchProfile call with null counts as no change.
        /// </summary>
        private string currentProfileDataIdentifier;
        private readonly SaveRequestBatcher saveBatcher = new SaveRequestBatcher();
        public string Key => dataContainerConfig.key;
        public IDataProvider DataProvider => dataContainer.Provider;
        public bool IsDataCorrupted => isDataCorrupted;
        /// <summary>
        /// False when no container exists, after corruption, or until the container reports that it
        /// is initialized.
        /// </summary>
        public bool IsInitialized => dataContainer != null && !IsDataCorrupted && dataContainer.IsInitialized;
        public bool IsFallbackProvider { get; private set; }

        public DataContainerController(DataContainerConfig dataContainerConfig, Properties properties)
        {
            if (dataContainerConfig == null)
            {
                Exceptions.Throw(new ArgumentNullException(nameof(dataContainerConfig)));
                return;
            }

            if (properties == null)
            {
                Exceptions.Throw(new ArgumentNullException(nameof(properties)));
                return;
            }

            this.dataContainerConfig = dataContainerConfig;
            this.properties = properties;
            this.currentSavingMode = dataContainerConfig.savingMode;
        }

        /// <summary>
        /// The order matters. The batcher must be set up before any save can reach it, and the
        /// container must exist before its initialization starts. The save events attached here
        /// cover only the properties already in Properties. TryLoadContainerDataIntoProperties
        /// attaches them again once the stored data is loaded.
        /// </summary>
        public void Initialize()
        {
            Log.InfoFormat("Initialize Data Container Controller for Data Container '{0}'", dataContainerConfig.key);
            saveBatcher.Initialize(this, dataContainerConfig.enableSaveBatching, dataContainerConfig.saveBatchingDuration);
            CreateDataContainer();
            AttachSaveEvents();
            InitializeDataContainer();
        }

        /// <summary>
        /// Removes the container update subscriptions, then the save triggers, and then stops the
        /// batcher.
        /// </summary>
        public void Deinitialize()
        {
            DeinitializeDataContainer();
            DetachSaveEvents();
            saveBatcher.Deinitialize();
        }

        /// <summary>
        /// Has an effect only when the config's saving mode has changed. Detaching first keeps any
        /// handler from being added twice, because C# events accept the same handler more than
        /// once.
        /// </summary>
        public void UpdateConfigSettings()
        {
            if (dataContainerConfig.savingMode == currentSavingMode)
            {
                return;
            }
            
            currentSavingMode = dataContainerConfig.savingMode;
            DetachSaveEvents();
            AttachSaveEvents();
        }

        /// <summary>
        /// Does nothing when profiles are disabled for the current storing config or the identifier
        /// is unchanged. Otherwise the container switches its data set and the new profile's data
        /// is loaded into Properties. Nothing on this path removes properties that are absent from
        /// the new profile's data.
        /// </summary>
        public void SwitchProfile(string profileDataIdentifier)
        {
            if (!dataContainerConfig.CurrentDataStoringConfig.enableProfileSupport)
            {
                Log.InfoFormat("Profile support disabled for container '{0}'.", Key);
                return;
            }
            
            if (profileDataIdentifier == currentProfileDataIdentifier)
            {
                Log.InfoFormat("Profile already set with identifier '{0}'", currentProfileDataIdentifier);
                return;
            }

            currentProfileDataIdentifier = profileDataIdentifier;
            dataContainer.SwitchProfile(profileDataIdentifier);
            TryLoadContainerDataIntoProperties(dataContainer);
        }

        /// <summary>
        /// Refused during loading. The property leaves the shared Properties before its stored
        /// entry is deleted from the container.
        /// </summary>
        public void DeleteProperty(string key)
        {
            if (isSettingProperties)
            {
                Log.WarningFormat("Deleting property '{0}' is not possible while properties are being set up.", key);
                return;
            }
            
            properties.RemoveProperty(key);
            dataContainer.Delete(key);
        }

        /// <summary>
        /// Removes from Properties only the properties whose current container is this one, then
        /// clears everything stored in this container.
        /// </summary>
        public void DeleteAllProperties()
        {
            if (isSettingProperties)
            {
                Log.Warning("Deleting properties is not possible while properties are being set up.");
                return;
            }
            
            RemoveProperties();
            dataContainer.DeleteAll();
        }
        
        public void CanSave(Action<bool> callback)
        {
            dataContainer.CanSave(callback);
        }
        
        /// <summary>
        /// With batching off, isImmediate is passed on as forceSynchronousSerialization for the
        /// container save.
        /// </summary>
        public void FilterAndSaveProperties(bool isImmediate, Action<bool> callback)
        {
            if (saveBatcher.IsEnabled)
            {
                if (isImmediate)
                {
                    saveBatcher.SaveContainerImmediate(callback);
                }
                else
                {
                    saveBatcher.BatchContainerSave(callback);
                }
            }
            else
            {
                FilterAndSavePropertiesInternal(isImmediate, callback);
            }
        }

        /// <summary>
        /// Saves exactly the given properties, with no filtering and without the batcher.
        /// ToDictionary throws when two entries share the same Key.
        /// </summary>
        public void SaveProperties(IEnumerable<PropertyData> propertiesData, bool forceSynchronousSerialization, Action<bool> callback)
        {
            if (!CanSaveProperties())
            {
                callback?.Invoke(false);
                return;
            }
            
            dataContainer.SaveProperties(propertiesData.ToDictionary(x => x.Key, x => x), forceSynchronousSerialization, callback);
        }

        /// <summary>
        /// Uses the same routing as FilterAndSaveProperties, but for one property. The callback
        /// receives the property back along with the result.
        /// </summary>
        public void SaveProperty(PropertyData propertyData, bool isImmediate, Action<PropertyData, bool> callback)
        {
            if (saveBatcher.IsEnabled)
            {
                if (isImmediate)
                {
                    saveBatcher.SavePropertyImmediate(propertyData, callback);
                }
                else
                {
                    saveBatcher.BatchPropertySave(propertyData, callback);
                }
            }
            else
            {
                Log.InfoFormat("Saving property '{0}' from data container '{1}'", propertyData.Key, Key);
                SavePropertyInternal(propertyData, isImmediate, callback);
            }
        }
        
        internal void FilterAndSavePropertiesInternal(bool forceSynchronousSerialization, Action<bool> callback)
        {
            Log.InfoFormat("Saving data container '{0}'", Key);
            if (!CanSaveProperties())
            {
                callback?.Invoke(false);
                return;
            }
            
            // Only properties whose current container key matches this container are written, and
            // SaveAll receives that whole set.
            Dictionary<string, PropertyData> propertiesToSave = FilterProperties();
            dataContainer.SaveAll(propertiesToSave, forceSynchronousSerialization, callback);
        }

        private void SavePropertyInternal(PropertyData propertyData, bool forceSynchronousSerialization, Action<PropertyData, bool> callback)
        {
            if (!CanSaveProperties())
            {
                callback?.Invoke(propertyData, false);
                return;
            }
            
            dataContainer.SaveProperty(propertyData, forceSynchronousSerialization, callback);
        }

        private bool CanSaveProperties()
        {
            // Corruption is checked first so it logs an error. IsInitialized is also false when
            // the data is corrupted, so checking it first would log only the not-initialized
            // warning.
            if (isDataCorrupted)
            {
                Log.ErrorFormat("Trying to save properties of data container '{0}'. Saving is not possible after data has been corrupted.", dataContainerConfig.key);
                return false;
            }
            
            if (!IsInitialized)
            {
                Log.WarningFormat("Trying to save data container '{0}' before it is initialized.", Key);
                return false;
            }

            if (isSettingProperties)
            {
                Log.WarningFormat("Trying to save properties of data container '{0}'. Saving is not possible while properties are being set up.", dataContainerConfig.key);
                return false;
            }
            
            return true;
        }

        private void RemoveProperties()
        {
            // The keys are copied into a list first so that the removals do not change the
            // collection while it is being enumerated.
            var propertyDataInContainer = properties.PropertyData
                .Where(pair => dataContainerConfig.key == pair.Value.CurrentDataContainerKey).Select(pair => pair.Key).ToList();

            foreach (string propertyKey in propertyDataInContainer)
            {
                Log.InfoFormat("Remove property '{0}' of container '{1}'.", propertyKey, Key);
                properties.RemoveProperty(propertyKey);
            }
        }

        /// <summary>
        /// Falls back to the default container when the configured provider is unavailable or the
        /// formatter gives no container, and sets IsFallbackProvider so callers can tell.
        /// </summary>
        private void CreateDataContainer()
        {
            DataStoringConfig providerConfig = dataContainerConfig.CurrentDataStoringConfig;
            // Only the current storing config is tried here. The storing config history is used
            // later, and only to read old data.
            DataContainer container = CreateDataContainer(dataContainerConfig.uniqueDataIdentifier, providerConfig);
            if (container == null || !container.IsAvailable)
            {
                container = CreateDefaultDataContainer(dataContainerConfig.uniqueDataIdentifier);
                IsFallbackProvider = true;
                Log.ErrorFormat("Data provider '{0}' is unavailable. Data container '{1}' will use default data container", 
                    providerConfig.providerTypeName, dataContainerConfig.key);
            }

            // Set after the fallback choice, so the configured container and the default container
            // both get the config's setting.
            container.SerializeOnThread = dataContainerConfig.serializeOnThread;
            dataContainer = container;
            // Conflicts are passed on with this container's key so that subscribers can tell which
            // container raised them.
            dataContainer.DataConflict += DataContainerOnDataConflict;
        }

        private void DataContainerOnDataConflict(IReadonlyDataContainer currentContainer,
            IReadonlyDataContainer alternativeContainer,
            Action useCurrentContainer,
            Action useAlternativeContainer)
        {
            DataConflict?.Invoke(Key, currentContainer, alternativeContainer, useCurrentContainer, useAlternativeContainer);
        }

        private void InitializeDataContainer()
        {
            // The result arrives through OnDataContainerInitialized, possibly after this call has
            // returned.
            dataContainer.Initialize(OnDataContainerInitialized);
        }

        private void OnDataContainerInitialized(bool isSuccessful)
        {
            // Data is loaded even when the container reports failure. A load failure raises
            // DataFormatError and then InitializationFailed, and the update handlers are not
            // subscribed.
            if (!TryLoadContainerDataIntoProperties(dataContainer))
            {
                InitializationFailed?.Invoke(this);
                return;
            }

            // The update handlers are subscribed only after a successful full load.
            dataContainer.DataUpdated += DataContainerOnDataUpdated;
            dataContainer.PropertyDataUpdated += DataContainerOnPropertyDataUpdated;
            // If the matching event has no subscriber, nothing is logged or raised.
            if (isSuccessful && InitializationSucceeded != null)
            {
                Log.InfoFormat("Data container controller '{0}' initialization succeeded", Key);
                InitializationSucceeded?.Invoke(this);
            }
            else if (!isSuccessful && InitializationFailed != null)
            {
                Log.InfoFormat("Data container controller '{0}' initialization failed", Key);
                InitializationFailed?.Invoke(this);
            }
        }

        private void DataContainerOnPropertyDataUpdated(string propertyKey)
        {
            // Reloads one property that changed in storage. A failed read marks the whole
            // container as corrupted and leaves the property as it was.
            if (!dataContainer.TryLoad(propertyKey, out PropertyData propertyData))
            {
                isDataCorrupted = true;
                DataFormatError?.Invoke(Key);
                return;
            }
            
            SetProperty(propertyKey, propertyData);
        }

        private void DataContainerOnDataUpdated()
        {
            // Reloads every property after a storage-wide update. A failed read marks the
            // container as corrupted and sets nothing.
            if (!dataContainer.TryLoadAll(out Dictionary<string, PropertyData> savedProperties))
            {
                isDataCorrupted = true;
                DataFormatError?.Invoke(Key);
                return;
            }

            SetProperties(savedProperties);
        }

        /// <summary>
        /// Returns false only when the current container's data cannot be deserialized. Finding no
        /// data anywhere still returns true and loads nothing. The migration write goes straight to
        /// the container, so CanSaveProperties does not gate it.
        /// </summary>
        private bool TryLoadContainerDataIntoProperties(DataContainer currentDataContainer)
        {
            if (!currentDataContainer.TryLoadAll(out Dictionary<string, PropertyData> dataContainerPropertyData))
            {
                isDataCorrupted = true;
                DataFormatError?.Invoke(Key);
                return false;
            }

            // First initialization or new data container that is not initialized yet
            if (dataContainerPropertyData == null || dataContainerPropertyData.Count == 0)
            {
                // try load previous data and convert data to the new format
                if (TryLoadPreviousProviderData(out dataContainerPropertyData))
                {
                    // Save data using the new format
                    currentDataContainer.SaveAll(dataContainerPropertyData, true, null);
                }
            }

            SetProperties(dataContainerPropertyData);
            // Loaded properties get the same change handlers as created ones.
            DetachSaveEvents();
            // Detaching first keeps properties that already had the handler from getting it a
            // second time.
            AttachSaveEvents();
            return true;
        }

        private void SetProperties(Dictionary<string, PropertyData> containerPropertyData)
        {
            if (containerPropertyData == null)
            {
                return;
            }
            
            // Not to call PropertyUpdated events. Causes save on each property event set loop
            isSettingProperties = true;
            // Each entry goes through SetProperty, so container reassignment and format conversion
            // also apply to bulk loads.
            foreach (KeyValuePair<string, PropertyData> property in containerPropertyData)
            {
                SetProperty(property.Key, property.Value);
            }

            isSettingProperties = false;
        }

        private void SetProperty(string key, PropertyData propertyData)
        {
            // The dictionary key from storage overrides any key carried inside the loaded data.
            propertyData.Key = key;
            propertyData.LoadingDataContainerKey = dataContainerConfig.key;
            // The container configured for the property can differ from this one when the config
            // has moved the property.
            DataContainerConfig currentConfig = properties.TryGetPropertyConfig(key, out PropertyConfig propertyConfig);
            if (currentConfig != null)
            {
                if (currentConfig.key != dataContainerConfig.key)
                {
                    // Example: a property loaded here from 'local' but now configured for 'cloud'
                    // gets both its loading and request container keys set to 'cloud'.
                    propertyData.LoadingDataContainerKey = propertyData.RequestDataContainerKey = currentConfig.key;
                    Log.InfoFormat("Changing container for Property '{0}' from '{1}' to '{2}' based on change in config.", key, dataContainerConfig.key, currentConfig);
                }

                // Converters are indexed by version: with 3 converters and Version 1, converters 1
                // and 2 run and Version becomes 3.
                if (propertyConfig != null && propertyConfig.converters != null && propertyConfig.converters.Count > propertyData.Version)
                {
                    // Reached only when Version is below the converter count. A property saved at
                    // the latest version loads unchanged.
                    UpdatePropertyFormat(propertyConfig.converters, propertyData);
                }
            }

            properties.SetPropertyData(propertyData);
        }

        private bool TryLoadPreviousProviderData(out Dictionary<string, PropertyData> providerData)
        {
            // Walks the history from the second-to-last entry back to the first and skips the last
            // entry. Example: a history of [A, B, C] tries B and then A, and the first one that
            // loads a non-empty set wins. With one entry or none, nothing is loaded.
            if (dataContainerConfig.storingConfigHistory.Count > 1)
            {
                for (int i = dataContainerConfig.storingConfigHistory.Count - 2; i >= 0; i--)
                {
                    var dataStoringConfig = dataContainerConfig.storingConfigHistory[i];
                    // A null result means the formatter type was not found or fits neither
                    // container kind. It is skipped and the walk continues.
                    var previousProvider = CreateDataContainer(dataContainerConfig.uniqueDataIdentifier, dataStoringConfig);
                    if (previousProvider == null)
                    {
                        continue;
                    }
                    
                    if (previousProvider.TryLoadAll(out var previousProviderData) &&
                        previousProviderData != null && previousProviderData.Count > 0)
                    {
                        providerData = previousProviderData;
                        return true;
                    }
                }
            }
            
            providerData = null;
            return false;
        }

        /// <summary>
        /// Picks the container class by the interfaces of the formatter type; a formatter type that
        /// is not found, or has neither interface, gives null.
        /// </summary>
        private DataContainer CreateDataContainer(
            string uniqueDataIdentifier,
            DataStoringConfig dataStoringConfig)
        {
            Type dataFormatterType = ReflectionUtility.GetType(dataStoringConfig.formatterTypeName);
            if (dataFormatterType == null)
            {
                Log.Error("Invalid formatter type. Check Data Config's Data Storing Config and Storing Config History of each provider.");
                return null;
            }
            
            DataContainer container = null;
            Type[] formatterInterfaces = dataFormatterType.GetInterfaces();
            // The string-formatter interface is checked first, so a formatter that implements both
            // interfaces gets a StringSerializedDataContainer.
            if (formatterInterfaces.Contains(typeof(IStringContainerFormatter)))
            {
                container = new StringSerializedDataContainer();
                container.SetupProvider(uniqueDataIdentifier, dataStoringConfig);
            }
            else if (formatterInterfaces.Contains(typeof(IDictionaryContainerFormatter)))
            {
                container = new DictionaryDataContainer();
                container.SetupProvider(uniqueDataIdentifier, dataStoringConfig);
            }

            return container;
        }

        private DataContainer CreateDefaultDataContainer(string uniqueDataIdentifier)
        {
            // The default container stores data through PlayerPrefsDataProvider, using a
            // string-container formatter and binary serialization.
            return CreateDataContainer(uniqueDataIdentifier, new DataStoringConfig()
            {
                providerTypeName = typeof(PlayerPrefsDataProvider).FullName,
                formatterTypeName = typeof(StringContainerToDictionaryProviderFormatter).FullName,
                serializationFormat = SerializationFormat.Binary
            });
        }

        private void DeinitializeDataContainer()
        {
            // Only the update subscriptions made in OnDataContainerInitialized are removed here.
            dataContainer.DataUpdated -= DataContainerOnDataUpdated;
            dataContainer.PropertyDataUpdated -= DataContainerOnPropertyDataUpdated;
        }

        private void UpdatePropertyFormat(List<string> converters, PropertyData propertyData)
        {
            ISmartProperty propertyValue = propertyData.Property;
            // Converters are chained starting at index Version, and each one receives the previous
            // one's output.
            for (int i = (int)propertyData.Version; i < converters.Count; i++)
            {
                // Converters are instantiated by type name through reflection. If one cannot be
                // created, the method returns before assigning anything, so Property and Version
                // keep their loaded values and the partly converted value is dropped.
                if (!(ReflectionUtility.CreateInstance(converters[i]) is ISmartPropertyConverter converter))
                {
                    Log.ErrorFormat("Unable to create converter '{0}'. Data of property '{1}' will not be updated",
                        converters[i], propertyData.Key);
                    return;
                }
                
                propertyValue = converter.ConvertSmartProperty(propertyValue);
            }

            propertyData.Property = propertyValue;
            // Version is set to the converter count, so the next load skips all the converters.
            propertyData.Version = (uint)converters.Count;
        }
        
        private void AttachSaveEvents()
        {
            Log.InfoFormat("Attach events for '{0}'. Saving mode is '{1}'", Key, dataContainerConfig.savingMode);
            // ManualOnly attaches nothing. Lazy saves only on pause and quit. Aggresive also saves
            // each property when it is created or changes and deletes it when it is removed. Any
            // other mode attaches nothing.
            if (dataContainerConfig.savingMode == SavingMode.ManualOnly)
            {
                return;
            }
            
            if (dataContainerConfig.savingMode == SavingMode.Lazy || 
                dataContainerConfig.savingMode == SavingMode.Aggresive)
            {
                Core.MonoBehaviourHost.ApplicationPause += OnMonoBehaviourHostApplicationPause;
                Core.MonoBehaviourHost.ApplicationQuit += OnMonoBehaviourHostApplicationQuit;
            }

            if (properties == null)
            {
                return;
            }
            
            if (dataContainerConfig.savingMode != SavingMode.Aggresive)
            {
                return;
            }
            
            properties.PropertyCreated += OnPropertyCreated;
            properties.PropertyRemoved += OnPropertyRemoved;
            
            // Only properties currently assigned to this container get the per-change save
            // handler.
            var filteredProperties = FilterProperties();
            foreach (KeyValuePair<string, PropertyData> propertyPair in filteredProperties)
            {
                propertyPair.Value.PropertyUpdated += PropertyDataOnPropertyUpdated;    
            }
        }

        private void DetachSaveEvents()
        {
            // Removal runs whatever the mode, so it undoes anything Attach added. Removing a
            // handler that is not attached does nothing.
            if (Core.MonoBehaviourHost != null)
            {
                Core.MonoBehaviourHost.ApplicationPause -= OnMonoBehaviourHostApplicationPause;
                Core.MonoBehaviourHost.ApplicationQuit -= OnMonoBehaviourHostApplicationQuit;
            }

            if (properties == null)
            {
                return;
            }
            
            properties.PropertyCreated -= OnPropertyCreated;
            properties.PropertyRemoved -= OnPropertyRemoved;
            
            var filteredProperties = FilterProperties();
            foreach (KeyValuePair<string, PropertyData> propertyPair in filteredProperties)
            {
                if (propertyPair.Value != null)
                {
                    propertyPair.Value.PropertyUpdated -= PropertyDataOnPropertyUpdated;
                }
            }
        }

        private void OnMonoBehaviourHostApplicationQuit()
        {
            // Quit saves with isImmediate set to true, so the batcher's immediate path is used
            // when batching is on.
            FilterAndSaveProperties(true, null);
        }
            
        private void OnMonoBehaviourHostApplicationPause(bool pause)
        {
            // Only the transition into pause saves. Resuming does nothing.
            if (pause)
            {
                FilterAndSaveProperties(true, null);
            }
        }

        private void OnPropertyCreated(PropertyData propertyData)
        {
            // Properties created for other containers are ignored.
            if (dataContainerConfig.key != propertyData.CurrentDataContainerKey)
            {
                return;
            }
            
            if (dataContainerConfig.savingMode == SavingMode.Aggresive)
            {
                Log.InfoFormat("Saving property '{0}' in container '{1}' because it was just created.", propertyData.Key, Key);
                // The new property is saved at once with synchronous serialization, bypassing the
                // batcher.
                SavePropertyInternal(propertyData, true, null);
                // Removing the handler before adding it keeps it from being attached twice when
                // AttachSaveEvents has already hooked this property.
                propertyData.PropertyUpdated -= PropertyDataOnPropertyUpdated;
                propertyData.PropertyUpdated += PropertyDataOnPropertyUpdated;
            }
        }

        private void OnPropertyRemoved(PropertyData propertyData)
        {
            if (dataContainerConfig.key != propertyData.CurrentDataContainerKey)
            {
                return;
            }
            
            if (dataContainerConfig.savingMode == SavingMode.Aggresive)
            {
                // Unhooks the change handler and deletes the stored entry directly, without going
                // through the batcher.
                propertyData.PropertyUpdated -= PropertyDataOnPropertyUpdated;
                dataContainer.Delete(propertyData.Key);
            }
        }

        private void PropertyDataOnPropertyUpdated(PropertyData propertyData)
        {
            Log.InfoFormat("Saving property '{0}' in container '{1}' because its value changed.", propertyData.Key, Key);
            // Saves triggered by a change bypass the batcher and do not force synchronous
            // serialization. CanSaveProperties still refuses them during loading.
            SavePropertyInternal(propertyData, false, null);        
        }

        private Dictionary<string, PropertyData> FilterProperties()
        {
            // Results are keyed by each PropertyData.Key, so when two entries share a key the
            // later one overwrites the earlier.
            Dictionary<string, PropertyData> result = new Dictionary<string, PropertyData>();
            foreach (PropertyData propertyData in properties.PropertyData.Values)
            {
                if (propertyData.CurrentDataContainerKey != dataContainerConfig.key)
                {
                    continue;
                }
                result[propertyData.Key] = propertyData;
            }

            return result;
        }
    }
}
