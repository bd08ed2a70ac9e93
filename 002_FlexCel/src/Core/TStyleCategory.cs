namespace FlexCel.Core
{
	/// <summary>
	/// Category of a cell style, as the file stores it.
	/// </summary>
	public enum TStyleCategory
	{
		/// <summary>
		/// A style made by the user.
		/// </summary>
		Custom = 0,

		/// <summary>
		/// Good, bad and neutral styles.
		/// </summary>
		GoodBadNeutral = 1,

		/// <summary>
		/// Data and model styles.
		/// </summary>
		DataModel = 2,

		/// <summary>
		/// Title and heading styles.
		/// </summary>
		TitleAndHeading = 3,

		/// <summary>
		/// Themed cell styles.
		/// </summary>
		Themed = 4,

		/// <summary>
		/// Number format styles.
		/// </summary>
		NumberFormat = 5
	}
}
