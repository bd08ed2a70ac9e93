using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Error codes for conditional format.
	/// </summary>
	public enum CondFmtError
	{
		/// <summary>
		/// No error.
		/// </summary>
		NoError = 0,

		/// <summary>
		/// Range is null.
		/// </summary>
		NullRange = 1,

		/// <summary>
		/// Range rules are null. 
		/// </summary>
		NullRules = 2,

		/// <summary>
		/// Top row is less than MinRow
		/// </summary>
		TopLessThan0 = 3,

		/// <summary>
		/// Bottom row is more than Range.MaxRow
		/// </summary>
		BottomMoreThanMax = 4,
		
		/// <summary>
		/// Bottom is less than Top.
		/// </summary>
		BottomLessThanTop = 5,
		
		/// <summary>
		/// Left column is less than MinCol.
		/// </summary>
		LeftLessThan0 = 6,

		/// <summary>
		/// Right column is more than Range.MaxCol
		/// </summary>
		RightMoreThanMax = 7,

		/// <summary>
		/// Right column is less than Left.
		/// </summary>
		RightLessThanLeft = 8,

		/// <summary>
		/// Priority cannot be less than 0.
		/// </summary>
		PriorityMustBeBiggerThanZero = 9,

		/// <summary>
		/// Icon Set must have a icon count of 2,3,4 or 5. A value less than IconCount must be specified.
		/// </summary>
		IconSetMustHaveIconCountLess1Values = 10,
		
		/// <summary>
		/// An Icon Set cannot be none.
		/// </summary>
		IconSetCantBeNone = 11,

		/// <summary>
		/// Color scale must have at least 2 values and 2 colors per rule.
		/// </summary>
		ColorScalesMustHaveAtLeast2Values = 12,

		/// <summary>
		/// Values and Colors should have the same number of elements.
		/// </summary>
		ColorScalesMustHaveTheSameNumberOfValuesAndColors = 13
	}
}
