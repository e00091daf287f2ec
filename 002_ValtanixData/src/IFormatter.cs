namespace Valtanix.Data
{
	/// <summary>
	/// Marks the classes that pack a provider's data for storing.
	/// </summary>
	public interface IFormatter
	{
	}
}
