using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valtanix
{
	/// <summary>
	/// A value that tells its listeners when it changes.
	/// </summary>
	public interface ISmartProperty
	{
		object Value { get; set; }

		event Action<ISmartProperty> ValueChanged;
	}

	[Serializable]
	public class SmartProperty<T> : ISmartProperty
	{
		[SerializeField]
		private T value;

		public event Action<ISmartProperty> ValueChanged;

		/// <summary>
		/// Setting an equal value raises nothing.
		/// </summary>
		public T Value
		{
			get { return value; }
			set
			{
				if (EqualityComparer<T>.Default.Equals(this.value, value))
				{
					return;
				}

				this.value = value;
				ValueChanged?.Invoke(this);
			}
		}

		object ISmartProperty.Value
		{
			get { return Value; }
			set { Value = (T)value; }
		}
	}
}
