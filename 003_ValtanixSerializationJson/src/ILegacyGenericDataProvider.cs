/*
 * Exposes GenericObjectNode items through two lists, RootGenericObjects and GenericObjects, and
 * declares no other members.
 */
using System.Collections.Generic;

namespace Valtanix.Serialization.Json
{
    public interface ILegacyGenericDataProvider
    {
        #region Properties
        List<GenericObjectNode> RootGenericObjects { get; }
        List<GenericObjectNode> GenericObjects { get; }
        #endregion
    }
}
