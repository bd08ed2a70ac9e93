using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Comparison of a data validation.
	/// </summary>
	public enum TDataValidationConditionType
	{
		/// <summary>
		/// Between two values.
		/// </summary>
		Between = 0,

		/// <summary>
		/// Not between two values.
		/// </summary>
		NotBetween = 1,

		/// <summary>
		/// Equal.
		/// </summary>
		EqualTo = 2,

		/// <summary>
		/// Not equal.
		/// </summary>
		NotEqualTo = 3,

		/// <summary>
		/// Greater.
		/// </summary>
		GreaterThan = 4,

		/// <summary>
		/// Less.
		/// </summary>
		LessThan = 5,

		/// <summary>
		/// Greater or equal.
		/// </summary>
		GreaterThanOrEqualTo = 6,

		/// <summary>
		/// Less or equal.
		/// </summary>
		LessThanOrEqualTo = 7
	}
}
