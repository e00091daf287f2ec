/*
 * Exposes a Container of generic data, lets callers flag it dirty and refresh it only when
 * flagged, and finds or creates containers by path string.
 */
using Valtanix.Data;

namespace Valtanix.Serialization.Json {

    public interface IGenericDataProvider {

        #region Properties

        Container GenericData { get; }

        #endregion

        #region Methods
        void MarkDirty();

        void UpdateIfDirty();

        Container GetGenericData(string path);

        Container GetOrCreateGenericData(string path);

        #endregion
    }
}
