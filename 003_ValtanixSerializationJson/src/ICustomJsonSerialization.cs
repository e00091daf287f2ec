/*
 * Contract for types that turn themselves into a JSON string and back.
 */
namespace Valtanix.Serialization.Json {

    public interface ICustomJsonSerialization {

        #region Methods

        string SerializeToJson();

        void DeserializeFromJson(string data);

        #endregion
    }
}
