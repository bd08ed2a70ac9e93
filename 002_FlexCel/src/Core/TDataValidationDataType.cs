using System;

namespace FlexCel.Core
{
	/// <summary>
	/// What a data validation allows.
	/// </summary>
	public enum TDataValidationDataType
	{
		/// <summary>
		/// Any value.
		/// </summary>
		AnyValue = 0,

		/// <summary>
		/// Whole numbers.
		/// </summary>
		WholeNumber = 1,

		/// <summary>
		/// Numbers.
		/// </summary>
		Decimal = 2,

		/// <summary>
		/// Values from a list.
		/// </summary>
		List = 3,

		/// <summary>
		/// Dates.
		/// </summary>
		Date = 4,

		/// <summary>
		/// Times.
		/// </summary>
		Time = 5,

		/// <summary>
		/// Texts of a length.
		/// </summary>
		TextLenght = 6,

		/// <summary>
		/// Values for which a formula is true.
		/// </summary>
		Custom = 7
	}
}
