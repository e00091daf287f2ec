namespace Valtanix.Utility
{
	/// <summary>
	/// Short identifiers that each sort after the one they were made from in ordinal order: "a",
	/// "b", ... "z", "za", "zb", ...
	/// </summary>
	public static class SimpleGuid
	{
		private const char FirstLetter = 'a';
		private const char LastLetter = 'z';

		public static string NextGuid(string guid)
		{
			if (string.IsNullOrEmpty(guid))
			{
				return FirstLetter.ToString();
			}

			char last = guid[guid.Length - 1];
			return last < LastLetter ? guid.Substring(0, guid.Length - 1) + (char)(last + 1) : guid + FirstLetter;
		}
	}
}
