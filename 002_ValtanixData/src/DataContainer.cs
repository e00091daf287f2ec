/*
 * Sets out the container abstraction: a read interface, a conflict delegate, and an abstract base
 * that wraps an IDataProvider. SetupProvider creates the provider and its formatter by type name
 * from the storing config, and the base then forwards initialization, profile, delete and event
 * calls to that provider. Subclasses implement loading and saving through the protected
 * TrySerialize and TryDeserialize helpers. All containers share one Newtonsoft settings object,
 * and a conflict reported by the provider reaches DataConflict together with a second container
 * built over that provider.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using Valtanix.Data.Config;
using Valtanix.Utility;

namespace Valtanix.Data
{
	/// <summary>
	/// useCurrent and useAlternative are the two actions a handler chooses between: keep the data
	/// in use, or take the alternative.
	/// </summary>
	public delegate void DataConflictDelegate(string containerKey, IReadonlyDataContainer current,
		IReadonlyDataContainer alternative, Action useCurrent, Action useAlternative);

	/// <summary>
	/// The read side of a data container.
	/// </summary>
	public interface IReadonlyDataContainer
	{
		bool TryLoadAll(out Dictionary<string, PropertyData> propertiesData);

		bool TryLoad(string key, out PropertyData propertyData);
	}

	/// <summary>
	/// Base of the containers: owns the provider, passes its state and events on, and turns
	/// properties into text and back in the configured format (Json text, or Binary as base64
	/// BSON) under Unity's field rules.
	/// </summary>
	internal abstract class DataContainer : IReadonlyDataContainer
	{
		/// <summary>
		/// Serialized fields only, as Unity does: public ones and [SerializeField] private ones.
		/// </summary>
		private sealed class SerializedFieldsResolver : DefaultContractResolver
		{
			/// <summary>
			/// Walks from the type up to, but not including, object, because GetFields on a derived
			/// type does not return its bases' private fields; DeclaredOnly keeps each field from
			/// being added twice.
			/// </summary>
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var fields = new List<MemberInfo>();
				for (Type type = objectType; type != null && type != typeof(object); type = type.BaseType)
				{
					// A field marked [NonSerialized] is left out even when it is public.
					fields.AddRange(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute))));
				}
				return fields;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				// Forced on because the default resolver leaves private fields without a Json
				// attribute unreadable and unwritable, which would skip [SerializeField] private
				// fields.
				property.Readable = property.Writable = true;
				return property;
			}
		}

		/// <summary>
		/// Binds a name listed in [FormerlyKnownAs] to its class.
		/// </summary>
		private sealed class FormerNamesBinder : DefaultSerializationBinder
		{
			/// <summary>
			/// Built once, on first use, from every loaded assembly: each FormerlyKnownAs name,
			/// with its spaces removed, maps to the class that carries it. ToDictionary throws if
			/// two classes list the same name.
			/// </summary>
			private readonly Lazy<Dictionary<string, Type>> formerNames = new Lazy<Dictionary<string, Type>>(() =>
				AppDomain.CurrentDomain.GetAssemblies().SelectMany(LoadableTypes)
					.SelectMany(t => t.GetCustomAttributes<FormerlyKnownAsAttribute>(false).Select(a => new { a.Name, Type = t }))
					.ToDictionary(x => x.Name.Replace(" ", string.Empty), x => x.Type));

			/// <summary>
			/// An assembly whose types cannot all load still yields the ones that did; the null
			/// entries for failed types are dropped.
			/// </summary>
			private static IEnumerable<Type> LoadableTypes(Assembly assembly)
			{
				try
				{
					return assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					return e.Types.Where(t => t != null);
				}
			}

			/// <summary>
			/// A former name that stands as a generic argument is replaced by the class's name.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type type;
				// Newtonsoft passes the assembly separately, so the key is rebuilt as
				// "Full.Name,Assembly". Example: typeName "Game.OldItem" with assemblyName "Game"
				// looks up "Game.OldItem,Game".
				if (formerNames.Value.TryGetValue(typeName + "," + assemblyName, out type))
				{
					return type;
				}

				// Each former name inside square brackets, the form a generic argument takes, is
				// swapped for the current class name and assembly, and the default binder then
				// resolves the result. Example: "Wrapper`1[[Game.OldItem,Game]]" becomes
				// "Wrapper`1[[Game.NewItem,Game]]".
				string name = formerNames.Value.Aggregate(typeName.Replace(" ", string.Empty), (current, former) =>
					current.Replace("[" + former.Key + "]", "[" + former.Value.FullName + "," + former.Value.Assembly.GetName().Name + "]"));
				return base.BindToType(assemblyName, name);
			}
		}

		/// <summary>
		/// TypeNameHandling.Objects writes a $type for each object, so a value stored as a base or
		/// interface type comes back as its concrete class; the Simple format names the assembly
		/// without its version.
		/// </summary>
		private static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
		{
			ContractResolver = new SerializedFieldsResolver(),
			SerializationBinder = new FormerNamesBinder(),
			TypeNameHandling = TypeNameHandling.Objects,
			TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple
		};

		public event Action<IReadonlyDataContainer, IReadonlyDataContainer, Action, Action> DataConflict;

		/// <summary>
		/// These events subscribe straight to the provider, so, like IsInitialized, they need
		/// SetupProvider to have run; until then Provider is null.
		/// </summary>
		public event Action DataUpdated
		{
			add { Provider.DataUpdated += value; }
			remove { Provider.DataUpdated -= value; }
		}

		public event Action<string> PropertyDataUpdated
		{
			add { Provider.PropertyDataUpdated += value; }
			remove { Provider.PropertyDataUpdated -= value; }
		}

		private string dataIdentifier;
		private string formatterName;

		public IDataProvider Provider { get; private set; }

		public bool IsInitialized
		{
			get { return Provider.IsInitialized; }
		}

		/// <summary>
		/// False when the configured provider could not be created.
		/// </summary>
		public bool IsAvailable
		{
			get { return Provider != null && Provider.IsAvailable; }
		}

		/// <summary>
		/// Serializes on a worker thread unless a caller forces a synchronous call.
		/// </summary>
		public bool SerializeOnThread { get; set; }

		public void SetupProvider(string uniqueDataIdentifier, DataStoringConfig dataStoringConfig)
		{
			// An unknown type name, or a type that is not an IDataProvider, logs an error and
			// leaves Provider unset, so on a new container IsAvailable stays false.
			var provider = ReflectionUtility.CreateInstance(dataStoringConfig.providerTypeName) as IDataProvider;
			if (provider == null)
			{
				Log.ErrorFormat("Unable to create data provider '{0}'.", dataStoringConfig.providerTypeName);
				return;
			}

			SetupProvider(uniqueDataIdentifier, provider, dataStoringConfig.formatterTypeName, dataStoringConfig.serializationFormat);
		}

		/// <summary>
		/// The formatter is also created by name; an unknown formatter name gives a null
		/// FormatterObject and logs nothing. Each call subscribes the conflict handler to the given
		/// provider, and the alternative container in a conflict is set up through this same
		/// overload.
		/// </summary>
		public virtual void SetupProvider(string uniqueDataIdentifier, IDataProvider providerInstance, string formatterTypeName, SerializationFormat serializationFormat)
		{
			dataIdentifier = uniqueDataIdentifier;
			formatterName = formatterTypeName;
			Provider = providerInstance;
			Provider.DataIdentifier = uniqueDataIdentifier;
			Provider.SerializationFormat = serializationFormat;
			Provider.FormatterObject = ReflectionUtility.CreateInstance(formatterTypeName);
			Provider.DataUpdateConflict += ProviderOnDataUpdateConflict;
		}

		public void Initialize(Action<bool> callback)
		{
			Provider.Initialize(callback);
		}

		public void CanSave(Action<bool> callback)
		{
			Provider.CanSave(callback);
		}

		public void SwitchProfile(string profileIdentifier)
		{
			Provider.SwitchProfile(profileIdentifier);
		}

		public virtual void Delete(string key)
		{
			Provider.Delete(key);
		}

		public virtual void DeleteAll()
		{
			Provider.DeleteAll();
		}

		public abstract bool TryLoadAll(out Dictionary<string, PropertyData> propertiesData);

		public abstract bool TryLoad(string key, out PropertyData propertyData);

		public abstract void SaveAll(Dictionary<string, PropertyData> propertiesData, bool forceSynchronousSerialization, Action<bool> callback);

		public abstract void SaveProperties(Dictionary<string, PropertyData> propertiesData, bool forceSynchronousSerialization, Action<bool> callback);

		public abstract void SaveProperty(PropertyData propertyData, bool forceSynchronousSerialization, Action<PropertyData, bool> callback);

		/// <summary>
		/// Subclasses call these helpers; the result arrives through the callback on both the
		/// threaded and the synchronous path.
		/// </summary>
		protected void TrySerialize(PropertyData propertyData, bool forceSynchronousSerialization, Action<bool, string> callback)
		{
			Serialize(propertyData, forceSynchronousSerialization, callback);
		}

		protected void TrySerialize(Dictionary<string, PropertyData> propertiesData, bool forceSynchronousSerialization, Action<bool, string> callback)
		{
			Serialize(propertiesData, forceSynchronousSerialization, callback);
		}

		protected bool TryDeserialize(string serializedData, out PropertyData propertyData)
		{
			return Deserialize(serializedData, out propertyData);
		}

		protected bool TryDeserialize(string serializedData, out Dictionary<string, PropertyData> propertiesData)
		{
			return Deserialize(serializedData, out propertiesData);
		}

		/// <summary>
		/// On a worker thread the callback is posted back to the main thread through the host.
		/// </summary>
		private void Serialize(object data, bool forceSynchronousSerialization, Action<bool, string> callback)
		{
			string serializedData;
			// On the threaded path Core must already be initialized. The host is read here, on the
			// calling thread, and the callback runs in a later Update of that host, so it always
			// runs after Serialize has returned.
			if (SerializeOnThread && !forceSynchronousSerialization)
			{
				MonoBehaviourHost host = Core.MonoBehaviourHost;
				Task.Run(() =>
				{
					bool result = TrySerializeNow(data, out serializedData);
					host.RunOnMainThread(() => callback(result, serializedData));
				});
				return;
			}

			// On the synchronous path the callback runs before Serialize returns.
			callback(TrySerializeNow(data, out serializedData), serializedData);
		}

		private bool TrySerializeNow(object data, out string serializedData)
		{
			try
			{
				// Any format other than Json takes the BSON path.
				if (Provider.SerializationFormat == SerializationFormat.Json)
				{
					serializedData = JsonConvert.SerializeObject(data, SerializerSettings);
					return true;
				}

				using (var stream = new MemoryStream())
				{
					using (var writer = new BsonDataWriter(stream))
					{
						JsonSerializer.Create(SerializerSettings).Serialize(writer, data);
					}

					// BSON is binary, so it is kept as base64 text; Deserialize reverses this with
					// FromBase64String.
					serializedData = Convert.ToBase64String(stream.ToArray());
					return true;
				}
			}
			catch (Exception e)
			{
				// Every exception becomes false with null text, so the callback still runs.
				Log.Error(e);
				serializedData = null;
				return false;
			}
		}

		/// <summary>
		/// Text that does not parse, or parses to nothing, gives false.
		/// </summary>
		private bool Deserialize<T>(string serializedData, out T data) where T : class
		{
			data = null;
			// Null or empty text is a plain miss and logs nothing, unlike text that fails to
			// parse.
			if (string.IsNullOrEmpty(serializedData))
			{
				return false;
			}

			try
			{
				if (Provider.SerializationFormat == SerializationFormat.Json)
				{
					data = JsonConvert.DeserializeObject<T>(serializedData, SerializerSettings);
				}
				else
				{
					// Text that is not valid base64 throws a FormatException here, which the catch
					// below logs like any other parse failure.
					using (var reader = new BsonDataReader(new MemoryStream(Convert.FromBase64String(serializedData))))
					{
						data = JsonSerializer.Create(SerializerSettings).Deserialize<T>(reader);
					}
				}
			}
			catch (Exception e)
			{
				Log.ErrorFormat("Unable to deserialize data of container '{0}': {1}", dataIdentifier, e.Message);
			}

			// Json text "null" parses without error to null, so it gives false as well.
			return data != null;
		}

		/// <summary>
		/// The alternative is a container of the same kind over the provider that reported the
		/// conflict; keeping the current data cancels the update.
		/// </summary>
		private void ProviderOnDataUpdateConflict(IDataProvider provider, Action update, Action cancel)
		{
			// The concrete subclass needs a parameterless constructor. The new container keeps
			// this container's identifier and formatter name, but takes the conflicting provider
			// and that provider's format.
			var alternative = (DataContainer)Activator.CreateInstance(GetType());
			alternative.SetupProvider(dataIdentifier, provider, formatterName, provider.SerializationFormat);
			// Order matters: DataConflictDelegate's useCurrent comes third, so cancel goes there
			// and update fourth. With no subscriber, neither action is called.
			DataConflict?.Invoke(this, alternative, cancel, update);
		}
	}
}
