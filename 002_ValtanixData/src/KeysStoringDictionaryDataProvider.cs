/*
 * Keeps its own list of stored keys, which the base class needs in order to load or delete
 * everything. The list lives in memory as a set, is read lazily from a metadata entry under the
 * current profile, and is written back only when marked dirty. Writes add keys and deletes remove
 * them; each save writes the list before calling the Persist method, so the list is persisted
 * together with the data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valtanix.Data
{
	public abstract class KeysStoringDictionaryDataProvider : DictionaryDataProvider
	{
		/// <summary>
		/// The stored list entry, e.g. "dict_formatter_meta_save" for DataIdentifier "save", is
		/// itself prefixed with the profile.
		/// </summary>
		private const string MetadataKeyFormat = "dict_formatter_meta_{0}";

		protected bool isAllKeysDirty;

		private HashSet<string> allKeys;

		private HashSet<string> AllKeys
		{
			get
			{
				if (allKeys == null)
				{
					LoadAllKeys();
				}
				return allKeys;
			}
		}

		private readonly string[] metaSeparators = new[] {";"};

		protected void AddNewKey(string key)
		{
			if (!AllKeys.Contains(key))
			{
				AllKeys.Add(key);
				isAllKeysDirty = true;
			}
		}

		protected void RemoveExistingKey(string key)
		{
			// Remove returns false for an unknown key, so the flag is only raised when the set
			// really changed.
			isAllKeysDirty |= AllKeys.Remove(key);
		}

		protected override void SetProfileString(string key, string value)
		{
			AddNewKey(key);
			base.SetProfileString(key, value);
		}

		protected override void DeleteProfileKey(string key)
		{
			RemoveExistingKey(key);
			base.DeleteProfileKey(key);
			// Unlike writes, a delete writes the updated key list to the store straight away
			// rather than waiting for a save.
			SetAllKeys();
		}

		/// <summary>
		/// The key list is stored per profile, so it is read again for the new one.
		/// </summary>
		public override void SwitchProfile(string profileIdentifier)
		{
			base.SwitchProfile(profileIdentifier);
			allKeys = null;
		}

		protected void LoadAllKeys()
		{
			isAllKeysDirty = false;

			allKeys = new HashSet<string>();
			// A missing entry reads as an empty string, which gives no keys.
			allKeys.UnionWith(GetString(CreateProfileString(GetMetadataKey())).Split(metaSeparators,
				StringSplitOptions.RemoveEmptyEntries));
		}

		protected void SetAllKeys()
		{
			if (isAllKeysDirty)
			{
				SetString(CreateProfileString(GetMetadataKey()), GetAllKeysSerialized());
				isAllKeysDirty = false;
			}
		}

		protected string GetAllKeysSerialized()
		{
			// Keys "a" and "b" become "a;b" or "b;a", as a HashSet has no fixed order.
			return string.Join(metaSeparators[0], AllKeys.ToArray());
		}

		public virtual string GetMetadataKey()
		{
			return string.Format(MetadataKeyFormat, DataIdentifier);
		}

		#region Overrides of DictionaryDataProvider

		protected override IEnumerable<string> GetAllDataKeys()
		{
			return AllKeys.ToList();
		}

		public override void SaveAll(Action<bool> callback)
		{
			SetAllData();
			SetAllKeys();
			PersistAll(callback);
		}

		public override void SaveProperties(IEnumerable<string> keys, Action<bool> callback)
		{
			SetSelectedData(keys);
			SetAllKeys();
			PersistSelectedKeys(keys.Select(CreateProfileString), callback);
		}

		public override void SaveProperty(string key, Action<bool> callback)
		{
			SetProfileString(key, Formatter.GetData(key));
			SetAllKeys();
			PersistKey(CreateProfileString(key), callback);
		}
		#endregion
	}
}
