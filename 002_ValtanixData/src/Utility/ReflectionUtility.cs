using System;

namespace Valtanix.Utility
{
	public static class ReflectionUtility
	{
		/// <summary>
		/// Finds a type by its full name in the loaded assemblies; null or an unknown name gives
		/// null.
		/// </summary>
		public static Type GetType(string typeName)
		{
			if (string.IsNullOrEmpty(typeName))
			{
				return null;
			}

			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(typeName);
				if (type != null)
				{
					return type;
				}
			}

			return null;
		}

		public static object CreateInstance(string typeName)
		{
			Type type = GetType(typeName);
			return type == null ? null : Activator.CreateInstance(type);
		}
	}
}
