/*
 * Names the two formats an IDataProvider can use to serialize data.
 */
namespace Valtanix.Data
{
	public enum SerializationFormat
	{
		Binary,
		Json
	}
}
