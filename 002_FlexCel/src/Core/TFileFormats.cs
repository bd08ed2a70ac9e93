using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Formats a workbook can be opened or saved in.
	/// </summary>
	public enum TFileFormats
	{
		/// <summary>
		/// Detected when opening; taken from the file extension when saving.
		/// </summary>
		Automatic = 0,

		/// <summary>
		/// Excel 97-2003 binary file.
		/// </summary>
		Xls = 1,

		/// <summary>
		/// Delimited or fixed-width text.
		/// </summary>
		Text = 2,

		/// <summary>
		/// Pocket Excel file.
		/// </summary>
		Pxl = 3,

		/// <summary>
		/// Excel 2007 and newer file without macros.
		/// </summary>
		Xlsx = 4,

		/// <summary>
		/// Excel 2007 and newer file with macros.
		/// </summary>
		Xlsm = 5
	}
}
