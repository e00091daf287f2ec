using System;
using UnityEngine;

namespace PremiumCurrency
{
    /// <summary>
    /// Interface for premium currency.
    /// Provides name, default value, value and event for changes.
    /// </summary>
    internal interface IPremiumCurrency
    {
        /// <summary>
        /// Name of this premium currency.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Default value of this premium currency.
        /// </summary>
        int DefaultValue { get; }

        /// <summary>
        /// Current value of this premium currency.
        /// </summary>
        int Value { get; }

        /// <summary>
        /// Invoked when Value is changed.
        /// </summary>
        event Action<int> CurrencyValueChanged;

        /// <summary>
        /// Load Value.
        /// </summary>
        void LoadValue();

        /// <summary>
        /// Save Value.
        /// </summary>
        void SaveValue();

        /// <summary>
        /// Modify premium currency value.
        /// </summary>
        /// <param name="value">Value to add or decrease from Value.</param>
        void ModifyValue(int value);
    }
}
