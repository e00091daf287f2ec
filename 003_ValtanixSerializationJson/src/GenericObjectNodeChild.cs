/*
 * Unity-serializable name and property GUID pair; data saved under the field name guid still
 * loads.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Valtanix.Serialization.Json {
    [Serializable]
    public struct GenericObjectNodeChild {
        public string name;

        [FormerlySerializedAs("guid")]
        public string propertyGuid;
    }
}
