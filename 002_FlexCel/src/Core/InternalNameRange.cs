using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Built-in names of Excel; in files each is kept as a name of one character with this code.
	/// </summary>
	public enum InternalNameRange
	{
		/// <summary>
		/// Consolidation area.
		/// </summary>
		Consolidate_Area = 0,

		/// <summary>
		/// Macro run when the file opens.
		/// </summary>
		Auto_Open = 1,

		/// <summary>
		/// Macro run when the file closes.
		/// </summary>
		Auto_Close = 2,

		/// <summary>
		/// Extract range of an advanced filter.
		/// </summary>
		Extract = 3,

		/// <summary>
		/// Database range.
		/// </summary>
		Database = 4,

		/// <summary>
		/// Criteria range of an advanced filter.
		/// </summary>
		Criteria = 5,

		/// <summary>
		/// Print area of a sheet.
		/// </summary>
		Print_Area = 6,

		/// <summary>
		/// Rows and columns repeated on each printed page.
		/// </summary>
		Print_Titles = 7,

		/// <summary>
		/// Macro recorder range.
		/// </summary>
		Recorder = 8,

		/// <summary>
		/// Data form range.
		/// </summary>
		Data_Form = 9,

		/// <summary>
		/// Macro run when the sheet is activated.
		/// </summary>
		Auto_Activate = 10,

		/// <summary>
		/// Macro run when the sheet is deactivated.
		/// </summary>
		Auto_Deactivate = 11,

		/// <summary>
		/// Title of the sheet.
		/// </summary>
		Sheet_Title = 12,

		/// <summary>
		/// Range of an autofilter.
		/// </summary>
		Filter_DataBase = 13
	}
}
