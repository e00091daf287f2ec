using System;
using System.Collections.Generic;

namespace Valtanix.Serialization.Json {

    /// <summary>
    /// A node of generic object data with its children.
    /// </summary>
    [Serializable]
    public class GenericObjectNode {
        public List<GenericObjectNodeChild> children = new List<GenericObjectNodeChild>();
    }
}
