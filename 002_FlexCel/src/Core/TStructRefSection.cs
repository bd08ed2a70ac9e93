using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Rows of a table that a structured reference takes, as in Table1[[#Headers],[#Data],[Col]].
	/// The values can be combined.
	/// </summary>
	[Flags]
	public enum TStructRefSection
	{
		/// <summary>No section was written: the reference means the data rows.</summary>
		None = 0,

		/// <summary>[#All]: the whole table, headers and totals included.</summary>
		All = 1,

		/// <summary>[#Data]: the data rows.</summary>
		Data = 2,

		/// <summary>[#Headers]: the header row.</summary>
		Headers = 4,

		/// <summary>[#Totals]: the totals row.</summary>
		Totals = 8,

		/// <summary>[#This Row]: the row of the formula.</summary>
		ThisRow = 16
	}
}
