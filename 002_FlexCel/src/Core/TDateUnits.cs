namespace FlexCel.Core
{
	/// <summary>
	/// Units of a date axis. Values are the ones stored in the axis records of the file.
	/// </summary>
	public enum TDateUnits
	{
		/// <summary>
		/// Days.
		/// </summary>
		Days = 0,

		/// <summary>
		/// Months.
		/// </summary>
		Months = 1,

		/// <summary>
		/// Years.
		/// </summary>
		Years = 2
	}
}
