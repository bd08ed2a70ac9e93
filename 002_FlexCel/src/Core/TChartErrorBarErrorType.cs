namespace FlexCel.Core
{
	/// <summary>
	/// How the size of an error bar is found. Values are the ones stored in the error bar record of the file.
	/// </summary>
	public enum TChartErrorBarErrorType
	{
		/// <summary>
		/// No error amount.
		/// </summary>
		None = 0,

		/// <summary>
		/// A percentage of the value.
		/// </summary>
		Percentage = 1,

		/// <summary>
		/// A fixed value.
		/// </summary>
		FixedValue = 2,

		/// <summary>
		/// A number of standard deviations.
		/// </summary>
		StdDev = 3,

		/// <summary>
		/// Values from a range of cells.
		/// </summary>
		Custom = 4,

		/// <summary>
		/// The standard error.
		/// </summary>
		StdErr = 5
	}
}
