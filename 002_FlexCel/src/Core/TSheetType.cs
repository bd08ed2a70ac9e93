using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Kind of a sheet.
	/// </summary>
	public enum TSheetType
	{
		/// <summary>
		/// A sheet with cells.
		/// </summary>
		Worksheet = 0,

		/// <summary>
		/// A chart sheet.
		/// </summary>
		Chart = 1,

		/// <summary>
		/// An Excel 5 dialog sheet.
		/// </summary>
		Dialog = 2,

		/// <summary>
		/// An Excel 4 macro sheet.
		/// </summary>
		Macro = 3,

		/// <summary>
		/// Any other kind of sheet.
		/// </summary>
		Other = 4,

		/// <summary>
		/// Same as Worksheet.
		/// </summary>
		WorkSheet = Worksheet
	}
}
