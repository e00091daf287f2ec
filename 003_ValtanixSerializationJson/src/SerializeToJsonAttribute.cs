/*
 * Memberless marker attribute that applies only to properties, at most once per property.
 */
using System;
using UnityEngine;

namespace Valtanix.Serialization.Json
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SerializeToJsonAttribute : Attribute
    {
        #region Methods

        #endregion
    }
}
