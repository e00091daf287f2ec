/*
 * Property-only attribute holding a settable Alias string; a property can carry it only once.
 */
using System;
using UnityEngine;

namespace Valtanix.Serialization.Json
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SerializeToJsonAsAttribute : Attribute
    {
        #region Properties
        public string Alias { get; set; }
        #endregion
    }
}
