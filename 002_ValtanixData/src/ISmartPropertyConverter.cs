using Valtanix;

namespace Valtanix.Data
{
	/// <summary>
	/// The interface which is used to convert <see cref="ISmartProperty"/> of type <see cref="int"/> or <see cref="double"/>/<see cref="float"/> and converts them to its relevent native types
	/// </summary>
	public interface ISmartPropertyConverter
	{
		/// <summary>
		/// Returns a property of the matching native type in place of one holding an int, float or
		/// double value.
		/// </summary>
		ISmartProperty ConvertSmartProperty(ISmartProperty smartProperty);
	}
}
