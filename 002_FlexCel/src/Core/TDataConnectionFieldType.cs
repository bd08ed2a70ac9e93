using System;

namespace FlexCel.Core
{
	/// <summary>
	/// How a field of a text file is imported by a data connection.
	/// </summary>
	public enum TDataConnectionFieldType
	{
		General = 0,

		Text = 1,

		MonthDayYear = 2,

		DayMonthYear = 3,

		YearMonthDay = 4,

		MonthYearDay = 5,

		DayYearMonth = 6,

		YearDayMonth = 7,

		Skip = 8,

		EastAsianYearMonthDay = 9
	}
}
