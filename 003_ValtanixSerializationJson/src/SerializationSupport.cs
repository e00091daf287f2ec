/*
 * Three serialization support options; their implicit values are Unity 0, CoreGeneric 1 and None
 * 2.
 */
namespace Valtanix.Serialization.Json {
    public enum SerializationSupport {
        Unity,
        CoreGeneric,
        None
    }
}
