/*
 * Stores a container as one serialized string per property, through a dictionary formatter
 * obtained from the provider. Loading asks the provider to load, pulls the strings from the
 * formatter and deserializes each one. Saving serializes the properties one after another through
 * callbacks, pushes the resulting strings to the formatter and then asks the provider to save,
 * which reports the outcome through the caller's callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valtanix.Data
{
	internal class DictionaryDataContainer : DataContainer
	{
		private IDictionaryContainerFormatter containerFormatter;

		public override void SetupProvider(string uniqueDataIdentifier, IDataProvider providerInstance,
			string formatterTypeName, SerializationFormat serializationFormat)
		{
			base.SetupProvider(uniqueDataIdentifier, providerInstance, formatterTypeName, serializationFormat);
			// The formatter comes from the provider that the base call sets up, so that call must
			// come first. A formatter of any other kind is reported through Exceptions.Throw.
			containerFormatter = Provider.FormatterObject as IDictionaryContainerFormatter;
			if (containerFormatter == null)
			{
				Exceptions.Throw(new Exception(string.Format(
					"Invalid Formatter type '{0}'. Formatter is required to implement IDictionaryFormatter interface. Possible invalid remote config manipulation.",
					formatterTypeName)));
			}
		}

		public override bool TryLoadAll(out Dictionary<string, PropertyData> propertiesData)
		{
			Provider.LoadAll();
			Dictionary<string, string> serializedContainerProperties = containerFormatter.PullAllData();
			// &= does not short-circuit, so every entry is deserialized even after a failure.
			// Failed entries stay in the result with whatever TryDeserialize returned, and the
			// method returns false if any entry failed.
			bool isDataValid = true;
			propertiesData = serializedContainerProperties
				.ToDictionary(serializedProperty => serializedProperty.Key,
					serializedProperty =>
					{
						isDataValid &= TryDeserialize(serializedProperty.Value, out PropertyData deserializedProperty);
						return deserializedProperty ;
					});

			return isDataValid;
		}

		public override bool TryLoad(string key, out PropertyData propertyData)
		{
			Provider.Load(key);
			string serializedPropertyData = containerFormatter.PullData(key);
			return TryDeserialize(serializedPropertyData, out propertyData);
		}
		
		public override void SaveAll(Dictionary<string, PropertyData> propertiesData, bool forceSynchronousSerialization, Action<bool> callback)
		{
			Dictionary<string, string> data = new Dictionary<string, string>();
			// Nothing reaches the formatter or the provider unless every property serialized. The
			// first failure reports false and leaves storage untouched.
			SerializePropertySequential(propertiesData.GetEnumerator(), forceSynchronousSerialization, data, result =>
			{
				if (!result)
				{
					callback?.Invoke(false);
					return;
				}
				
				containerFormatter.PushAllData(data);
				Provider.SaveAll(callback);
			});
		}

		public override void SaveProperties(Dictionary<string, PropertyData> propertiesData, bool forceSynchronousSerialization, Action<bool> callback)
		{
			Dictionary<string, string> data = new Dictionary<string, string>();
			SerializePropertySequential(propertiesData.GetEnumerator(), forceSynchronousSerialization, data, result =>
			{
				if (!result)
				{
					callback?.Invoke(false);
					return;
				}
				
				// Only the given keys are pushed and saved, unlike SaveAll, which pushes the full
				// set.
				containerFormatter.PushSelectedData(data);
				Provider.SaveProperties(propertiesData.Keys, callback);
			});
		}
		
		public override void SaveProperty(PropertyData propertyData, bool forceSynchronousSerialization, Action<PropertyData, bool> callback)
		{
			TrySerialize(propertyData, forceSynchronousSerialization, (result, serializedData) =>
			{
				if (!result)
				{
					Log.ErrorFormat("Unable to serialize property '{0}'. Data save will fail.", propertyData.Key);
					callback?.Invoke(propertyData, false);
					return;
				}
				
				containerFormatter.PushData(propertyData.Key, serializedData);
				// The provider's result is passed on together with the property.
				Provider.SaveProperty(propertyData.Key, b => callback?.Invoke(propertyData, b));
			});
		}

		/// <summary>
		/// Serializes the next entry only after the previous entry's callback, so the order holds
		/// even when serialization is asynchronous. Dictionary.Enumerator is a struct, so each call
		/// advances its own copy, which the lambda captures and passes on already advanced. An
		/// empty dictionary calls back true at once.
		/// </summary>
		private void SerializePropertySequential(Dictionary<string, PropertyData>.Enumerator enumerator, bool forceSynchronousSerialization,
			Dictionary<string, string> resultData, Action<bool> callback)
		{
			if (enumerator.MoveNext())
			{
				TrySerialize(enumerator.Current.Value, forceSynchronousSerialization, (result, serializedData) =>
				{
					if (!result)
					{
						Log.ErrorFormat("Unable to serialize property '{0}'. Data save will fail.", enumerator.Current.Key);
						callback(false);
						return;
					}
					
					resultData[enumerator.Current.Key] = serializedData;
					SerializePropertySequential(enumerator, forceSynchronousSerialization, resultData, callback);
				});
			}
			else
			{
				callback?.Invoke(true);
			}
		}
	}
}
