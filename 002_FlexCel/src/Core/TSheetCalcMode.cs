using System;

namespace FlexCel.Core
{
	/// <summary>
	/// When a workbook recalculates (the values of the CALCMODE record of xls files).
	/// </summary>
	public enum TSheetCalcMode
	{
		/// <summary>
		/// Only when asked.
		/// </summary>
		Manual = 0,

		/// <summary>
		/// After each change.
		/// </summary>
		Automatic = 1,

		/// <summary>
		/// After each change, except data tables.
		/// </summary>
		AutomaticExceptTables = -1
	}
}
