using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Visibility of a sheet.
	/// </summary>
	public enum TXlsSheetVisible
	{
		/// <summary>
		/// The sheet shows.
		/// </summary>
		Visible = 0,

		/// <summary>
		/// The sheet is hidden; the user can show it.
		/// </summary>
		Hidden = 1,

		/// <summary>
		/// The sheet is hidden and only code can show it.
		/// </summary>
		VeryHidden = 2
	}
}
