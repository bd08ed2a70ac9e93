namespace FlexCel.Core
{
	/// <summary>
	/// Data type of a field imported from a text file.
	/// </summary>
	public enum TDataConnectionFieldType
	{
		/// <summary>
		/// General format. This is the default.
		/// </summary>
		General = 0,

		/// <summary>
		/// Text.
		/// </summary>
		Text = 1,

		/// <summary>
		/// A date in month, day, year order.
		/// </summary>
		MonthDayYear = 2,

		/// <summary>
		/// A date in day, month, year order.
		/// </summary>
		DayMonthYear = 3,

		/// <summary>
		/// A date in year, month, day order.
		/// </summary>
		YearMonthDay = 4,

		/// <summary>
		/// A date in month, year, day order.
		/// </summary>
		MonthYearDay = 5,

		/// <summary>
		/// A date in day, year, month order.
		/// </summary>
		DayYearMonth = 6,

		/// <summary>
		/// A date in year, day, month order.
		/// </summary>
		YearDayMonth = 7,

		/// <summary>
		/// The field is not imported.
		/// </summary>
		Skip = 8,

		/// <summary>
		/// An East Asian date in year, month, day order.
		/// </summary>
		EastAsianYearMonthDay = 9
	}
}
