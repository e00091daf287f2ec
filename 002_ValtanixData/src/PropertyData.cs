/*
 * Serializable record for one property: its key, the container it was requested from and the one
 * it was loaded from, its value holder and its version. CurrentDataContainerKey uses the request
 * key and falls back to the loading key when the request key is empty.
 */
using System;
using UnityEngine;

namespace Valtanix.Data
{
	[Serializable]
	[FormerlyKnownAs("Valtanix.Data.PropertyData, Data")]
	[FormerlyKnownAs("Valtanix.Data.PropertyData, Assembly-CSharp")]
	public class PropertyData
	{
		public PropertyData()
		{
		}

		public string Key { get; set; }

		public string CurrentDataContainerKey
		{
			get { return string.IsNullOrEmpty(RequestDataContainerKey) ? LoadingDataContainerKey : RequestDataContainerKey; }
		}

		public string RequestDataContainerKey { get; set; }

		public string LoadingDataContainerKey { get; set; }

		[SerializeField]
		private ISmartProperty property;

		public ISmartProperty Property
		{
			get { return property; }
			set { property = value; }
		}

		[SerializeField]
		private uint version;

		public uint Version
		{
			get { return version; }
			set { version = value; }
		}

		public event Action<PropertyData> PropertyUpdated
		{
			add
			{
				// The property's ValueChanged is hooked only when the first handler is added and
				// unhooked when the last is removed, and each change is forwarded with this
				// PropertyData as the argument.
				if (Property != null && PropertyUpdatedInternal == null)
				{
					Property.ValueChanged += PropertyValueChanged;
				}
				PropertyUpdatedInternal += value;
			}
			remove
			{
				PropertyUpdatedInternal -= value;
				if (Property != null && PropertyUpdatedInternal == null)
				{
					Property.ValueChanged -= PropertyValueChanged;
				}
			}
		}

		private event Action<PropertyData> PropertyUpdatedInternal;

		private void PropertyValueChanged(ISmartProperty changedProperty)
		{
			if (PropertyUpdatedInternal != null)
			{
				PropertyUpdatedInternal(this);
			}
		}
	}
}
