namespace Valtanix.Data {

    /// <summary>
    /// Generic data that an IGenericDataProvider holds by path.
    /// </summary>
    public class Container {
    }
}
