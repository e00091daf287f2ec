using System;

namespace Valtanix.Data
{
	/// <summary>
	/// A former "Full.Type.Name, Assembly" of the class, under which stored data still
	/// deserializes into it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class FormerlyKnownAsAttribute : Attribute
	{
		public FormerlyKnownAsAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}
