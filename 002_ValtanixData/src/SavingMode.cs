namespace Valtanix.Data
{
	/// <summary>
	/// All the saving modes which modulates how and when the <see cref="IDataProvider"/> will save data in <see cref="IFormatter.Properties"/>
	/// </summary>
	public enum SavingMode
	{
		/// <summary>
		/// Saving the whole container only when the application is paused and when it quits
		/// </summary>
		Lazy,

		/// <summary>
		/// Saving only changed formatters and its properties, when the current <see cref="IFormatter"/> changes propert <see cref="IDataProvider.DataUpdated"/> is called 
		/// </summary>
		Aggresive,

		/// <summary>
		/// Never saving automatically and data must be saved manually using the <see cref="IDataProvider"/> <see cref="IDataProvider.SaveAll"/> methods
		/// </summary>
		ManualOnly
	}
}
