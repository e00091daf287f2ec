/*
 * Base for key-value stores that map a formatter's string dictionary onto stored string entries.
 * Loading copies stored values into the formatter; saving copies the formatter's values out
 * through the abstract SetString and then calls a Persist method; deleting removes entries. Every
 * stored key passes through CreateProfileString, so one store can hold a separate copy per profile
 * while the formatter sees plain keys. Subclasses supply the key list and the raw read, write,
 * delete and persist operations.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valtanix.Data
{
	public abstract class DictionaryDataProvider : IDataProvider<IDictionaryProviderFormatter>
	{
		#region Constants

		private const string ProfileStringFormat = "{0}_{1}";

		#endregion

		/// <summary>
		/// The empty accessors drop every handler, so none of these three events reaches a
		/// subscriber unless a subclass overrides them.
		/// </summary>
		public virtual event Action DataUpdated
		{
			add { }
			remove { }
		}

		public virtual event Action<string> PropertyDataUpdated
		{
			add { }
			remove { }
		}

		public virtual event Action<IDataProvider, Action, Action> DataUpdateConflict
		{
			add { }
			remove { }
		}

		public bool IsInitialized { get; protected set; }

		public object FormatterObject
		{
			get { return Formatter; }
			set
			{
				// The as-cast turns a formatter of any other type into null, which is reported
				// through Exceptions.Throw; Formatter keeps that null value.
				Formatter = value as IDictionaryProviderFormatter;
				if (Formatter == null)
				{
					// Should never happen!
					Exceptions.Throw(new Exception(
						"Invalid formatter type. Formatter has to implement IDictionaryProviderFormatter interface"));
				}
			}
		}

		public IDictionaryProviderFormatter Formatter { get; set; }

		public string DataIdentifier { get; set; }

		public SerializationFormat SerializationFormat { get; set; }

		public string ProfileIdentifier { get; private set; }

		public abstract bool IsAvailable { get; }

		#region Abstract Methods

		public abstract void CanSave(Action<bool> callback);

		protected abstract IEnumerable<string> GetAllDataKeys();

		protected abstract string GetString(string key);

		protected abstract void SetString(string key, string value);

		protected abstract void DeleteKey(string key);

		protected abstract void PersistAll(Action<bool> callback);

		protected abstract void PersistSelectedKeys(IEnumerable<string> keys, Action<bool> callback);

		protected abstract void PersistKey(string key, Action<bool> callback);

		#endregion

		#region Public Methods

		public virtual void Initialize(Action<bool> callback)
		{
			IsInitialized = true;

			if (callback != null)
			{
				callback(true);
			}
		}

		public virtual void Deinitialize() { }

		public virtual void SwitchProfile(string profileIdentifier)
		{
			// Setting the same profile again changes nothing; a new identifier only affects keys
			// built after this point.
			if (ProfileIdentifier == profileIdentifier)
			{
				return;
			}

			ProfileIdentifier = profileIdentifier;
		}

		public void LoadAll()
		{
			var keys = GetAllDataKeys();
			var data = new Dictionary<string, string>();
			if (keys != null)
			{
				foreach (var key in keys)
				{
					// The formatter receives the plain key while the store is read under the
					// profile key, e.g. "score" is read from "p1_score" when the profile is "p1".
					data[key] = GetString(CreateProfileString(key));
				}
			}
			// The whole formatter cache is replaced, so a null key list leaves it empty.
			Formatter.SetAllData(data);
		}

		public void Load(string key)
		{
			Formatter.SetData(key, GetString(CreateProfileString(key)));
		}

		public virtual void SaveAll(Action<bool> callback)
		{
			// Values are written into the store before persisting; persisting first would save the
			// previous values.
			SetAllData();
			PersistAll(callback);
		}

		public virtual void SaveProperties(IEnumerable<string> keys, Action<bool> callback)
		{
			SetSelectedData(keys);
			PersistSelectedKeys(keys.Select(CreateProfileString), callback);
		}

		public virtual void SaveProperty(string key, Action<bool> callback)
		{
			SetProfileString(key, Formatter.GetData(key));
			PersistKey(CreateProfileString(key), callback);
		}

		public void DeleteAll()
		{
			var keys = GetAllDataKeys();
			foreach (var key in keys)
			{
				DeleteProfileKey(key);
			}
		}

		public void Delete(string key)
		{
			DeleteProfileKey(key);
		}

		#endregion

		protected void SetAllData()
		{
			var data = Formatter.GetAllData();
			foreach (var pair in data)
			{
				SetProfileString(pair.Key, pair.Value);
			}
		}

		protected void SetSelectedData(IEnumerable<string> keys)
		{
			foreach (var key in keys)
			{
				SetProfileString(key, Formatter.GetData(key));
			}
		}

		/// <summary>
		/// With profile "p1", "score" becomes "p1_score"; a null or empty profile leaves the key
		/// unchanged.
		/// </summary>
		protected string CreateProfileString(string baseString)
		{
			return string.IsNullOrEmpty(ProfileIdentifier) ? baseString : string.Format(ProfileStringFormat, ProfileIdentifier, baseString);
		}

		/// <summary>
		/// Virtual so subclasses can act on each key before the write, as the key-tracking provider
		/// does.
		/// </summary>
		protected virtual void SetProfileString(string key, string value)
		{
			SetStringWithProfileKey(key, value);
		}

		protected void SetStringWithProfileKey(string key, string value)
		{
			SetString(CreateProfileString(key), value);
		}

		protected virtual void DeleteProfileKey(string key)
		{
			DeleteStringWithProfileKey(key);
		}

		protected void DeleteStringWithProfileKey(string key)
		{
			DeleteKey(CreateProfileString(key));
		}
	}
}
