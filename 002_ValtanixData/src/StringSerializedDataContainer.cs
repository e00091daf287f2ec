/*
 * Stores all properties of one container as a single serialized string. Loading makes the provider
 * read its entries, joins them through the string formatter and deserializes the result into
 * cache. Saving merges into cache where needed, serializes it, splits it into chunks through the
 * formatter and asks the provider to save everything. An empty cache is taken as not loaded yet,
 * so the next access reloads it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valtanix.Data
{
	internal class StringSerializedDataContainer : DataContainer
	{
		private IStringContainerFormatter formatter;
		private Dictionary<string, PropertyData> cache;
		#region Overrides of DataContainer

		public override void SetupProvider(string uniqueDataIdentifier, IDataProvider providerInstance, string formatterTypeName, SerializationFormat serializationFormat)
		{
			base.SetupProvider(uniqueDataIdentifier, providerInstance, formatterTypeName, serializationFormat);

			// Only a formatter that also implements IStringContainerFormatter can be used; any
			// other leaves formatter null and is reported through Exceptions.Throw.
			formatter = Provider.FormatterObject as IStringContainerFormatter;

			if (formatter == null)
			{
				// Something wrong with config, should never happen!
				Exceptions.Throw(new Exception(string.Format("Invalid Formatter type '{0}'. Possible invalid config manipulation.", formatterTypeName)));
			}
		}

		public override  bool TryLoadAll(out Dictionary<string, PropertyData> propertiesData)
		{
			bool result = TryLoadAll();
			propertiesData = cache;
			return result;
		}

		public override bool TryLoad(string key, out PropertyData propertyData)
		{
			if (cache == null || cache.Count == 0)
			{
				if (!TryLoadAll())
				{
					propertyData = null;
					return false;
				}
			}

			return cache.TryGetValue(key, out propertyData);
		}

		public override void SaveAll(Dictionary<string, PropertyData> propertiesData, bool forceSynchronousSerialization, Action<bool> callback)
		{
			TrySerialize(propertiesData, forceSynchronousSerialization, (result, serializedData) =>
			{
				if (!result)
				{
					Log.Error("Unable to serialize data.");
					if (callback != null)
					{
						callback(false);
					}
					return;
				}

				// The cache is replaced only after serialization succeeds, so a failed save leaves
				// the previous cache.
				cache = propertiesData;

				formatter.PushData(serializedData, Provider.DataIdentifier);
				Provider.SaveAll(callback);
			});
		}

		public override void SaveProperties(Dictionary<string, PropertyData> propertiesData, bool forceSynchronousSerialization, Action<bool> callback)
		{
			// Loads stored data first so merging the changed properties does not wipe the
			// unchanged ones; stored data that can't be read is not written over.
			if ((cache == null || cache.Count == 0) && !TryLoadAll())
			{
				if (callback != null)
				{
					callback(false);
				}
				return;
			}

			foreach (var pair in propertiesData)
			{
				// Changed properties overwrite their entries in the full cache, which is then
				// serialized whole, so even one changed property rewrites every chunk.
				cache[pair.Key] = pair.Value;
			}

			TrySerialize(cache, forceSynchronousSerialization, (result, serializedData) =>
			{
				if (!result)
				{
					Log.Error("Unable to serialize data.");
					if (callback != null)
					{
						callback(false);
					}
					return;
				}

				formatter.PushData(serializedData, Provider.DataIdentifier);
				Provider.SaveAll(callback);
			});
		}

		public override void SaveProperty(PropertyData propertyData, bool forceSynchronousSerialization, Action<PropertyData, bool> callback)
		{
			if ((cache == null || cache.Count == 0) && !TryLoadAll())
			{
				if (callback != null)
				{
					callback(propertyData, false);
				}
				return;
			}

			cache[propertyData.Key] = propertyData;

			TrySerialize(cache, forceSynchronousSerialization, (result, serializedData) =>
			{
				if (!result)
				{
					Log.Error("Unable to serialize data.");
					if (callback != null)
					{
						callback(propertyData, false);
					}
					return;
				}

				formatter.PushData(serializedData, Provider.DataIdentifier);
				// The provider's bool result is passed on together with the property.
				Provider.SaveAll(sr =>
				{
					if (callback != null)
					{
						callback(propertyData, sr);
					}
				});
			});
		}

		/// <summary>
		/// The provider's keys are this container's chunks, so a property is deleted from the
		/// cache and the chunks are written again from it.
		/// </summary>
		public override void Delete(string key)
		{
			if (((cache != null && cache.Count > 0) || TryLoadAll()) && cache.Remove(key))
			{
				// The remaining properties are written back at once with synchronous serialization
				// and no callback; nothing is saved when the key was not present.
				SaveAll(cache, true, null);
			}
		}

		public override void DeleteAll()
		{
			// Emptying the cache first makes the next load read the provider again instead of
			// returning deleted properties.
			cache = new Dictionary<string, PropertyData>();
			base.DeleteAll();
		}

		private bool TryLoadAll()
		{
			Provider.LoadAll();
			string serializedData = formatter.PullData();

			// Empty stored data is not an error and yields an empty cache, e.g. when nothing has
			// been saved yet; only a failed deserialize returns false.
			if (!string.IsNullOrEmpty(serializedData) && !TryDeserialize(serializedData, out cache))
			{
				return false;
			}

			if (cache == null)
			{
				cache = new Dictionary<string, PropertyData>();
			}

			return true;
		}

		#endregion
	}
}
