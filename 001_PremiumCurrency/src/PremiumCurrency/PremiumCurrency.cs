/*
 * Keeps named currencies in a CurrencySettings asset loaded from Resources and stores their values
 * in PlayerPrefs. CurrencyManager is the static entry point: its first access loads the asset and
 * restores every currency, and its calls look currencies up by name, change values and attach
 * listeners. Each PremiumCurrency raises CurrencyValueChanged whenever its value is set, including
 * on load, and refuses changes that would make it negative. Values reach PlayerPrefs only when
 * Save is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PremiumCurrency
{
	/// <summary>
	/// Marker attribute for serialized fields; it carries no data.
	/// </summary>
	public class GreyOutField : PropertyAttribute
	{}

	public static class CurrencyManager 
	{
		public static readonly string PathToConfig = "Configuration/CurrencySettings";

		private static CurrencySettings _currencyConfig;

		public static CurrencySettings CurrencyConfig
		{
			get
			{
				if(_currencyConfig == null)
				{
					// Lazy load. The asset must exist at Resources/Configuration/CurrencySettings,
					// because the result is used without a null check.
					_currencyConfig = Resources.Load(PathToConfig) as CurrencySettings;
					_currencyConfig.Initialize();
				}

				return _currencyConfig;
			}
		}

		public static void Save()
		{
			CurrencyConfig.Save();
		}

		public static int GetCurrencyValue(string currencyName)
		{
			var result = CurrencyConfig.GetCurrency(currencyName);
			// -1 marks an unknown name, since a real currency value is never below zero.
			return result != null ? result.Value : -1;
		}

		public static void IncrementCurrency(string currencyName, int value)
		{
			// Zero and negative amounts are ignored, so the direction of a change is set only by
			// choosing Increment or Decrement.
			if(value > 0)
			{
				CurrencyConfig.ModifyValue(currencyName, value);
			}
		}

		public static void DecrementCurrency(string currencyName, int value)
		{
			if(value > 0)
			{
				CurrencyConfig.ModifyValue(currencyName, -value);
			}
		}

		public static void RegisterCurrencyValueListener(string currencyName, Action<int> listener)
		{
			var currency = CurrencyConfig.GetCurrency(currencyName);

			if(currency != null && listener != null)
			{
				currency.CurrencyValueChanged += listener;
				// Listeners are attached only for known names. The new listener gets the current
				// value right away.
				listener(currency.Value);
			}
		}

		public static void DeregisterCurrencyValueListener(string currencyName, Action<int> listener)
		{
			var currency = CurrencyConfig.GetCurrency(currencyName);

			if(currency != null && listener != null)
			{
				currency.CurrencyValueChanged -= listener;
			}
		}
	}

	[Serializable]
	public class PremiumCurrency : IPremiumCurrency
	{
		public event Action<int> CurrencyValueChanged;
		public static readonly string PrefsPrefix = "PREMIUM_CURRENCY_";
		public static readonly string PrefsValueSuffix = "_VALUE";
		[SerializeField]
		private int _defaultValue;

		[SerializeField, GreyOutField]
		private int _value;
		[SerializeField]
		private string _name = "CURRENCY_NAME";

		public string Name { get { return _name; } }
		public int DefaultValue { get { return _defaultValue; } }

		public int Value
		{
			get
			{
				return _value;
			}
			private set
			{
				_value = value;
				OnCurrencyValueChanged();
			}
		}

		public void LoadValue()
		{
			// The flag key records that a value was ever saved, so a stored zero is told apart
			// from no entry. For DIAMONDS the keys are PREMIUM_CURRENCY_DIAMONDS and
			// PREMIUM_CURRENCY_DIAMONDS_VALUE.
			Value = PlayerPrefs.GetInt(PrefsPrefix + _name) == 1 ? 
					PlayerPrefs.GetInt(PrefsPrefix + _name + PrefsValueSuffix) : 
					_defaultValue;
		}

		public void SaveValue()
		{
			PlayerPrefs.SetInt(PrefsPrefix + _name, 1);
			PlayerPrefs.SetInt(PrefsPrefix + _name + PrefsValueSuffix, _value);
		}

		public void ModifyValue(int value)
		{
			// Rejects the whole change if it would go below zero. At 3, a change of -5 leaves 3
			// and raises no event.
			if(_value + value >= 0)
			{
				// Goes through the setter so that listeners are notified.
				Value+= value;
			}
		}

		private void OnCurrencyValueChanged()
		{
			if(CurrencyValueChanged != null)
			{
				CurrencyValueChanged(_value);
			}
		}
	}

	[HelpURL("https://docs.example/currency-settings")]
	public class CurrencySettings : ScriptableObject
	{
		[SerializeField]
		private List<PremiumCurrency> _currencies;

		public void Initialize()
		{
			if(_currencies == null)
			{
				return;
			}

			for(var i = 0; i < _currencies.Count; i++)
			{
				if(_currencies[i] != null)
				{
					_currencies[i].LoadValue();
				}
			}
		}

		public void Save()
		{
			if(_currencies == null)
			{
				return;
			}

			for(var i = 0; i < _currencies.Count; i++)
			{
				if(_currencies[i] != null)
				{
					_currencies[i].SaveValue();
				}
			}

			// Writes the prefs to disk after every currency has been set.
			PlayerPrefs.Save();
		}

		public PremiumCurrency GetCurrency(string name)
		{
			if(_currencies == null)
			{
				return null;
			}

			// If two entries share a name, the first match wins.
			return _currencies.FirstOrDefault(a => a.Name == name);
		}

		public void ModifyValue(string name, int value)
		{
			var currency = GetCurrency(name);

			if(currency != null)
			{
				currency.ModifyValue(value);
			}
		}
	}
}
