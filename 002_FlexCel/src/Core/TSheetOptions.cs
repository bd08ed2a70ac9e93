using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Display options of a sheet (the grbit of the WINDOW2 record).
	/// </summary>
	[Flags]
	public enum TSheetOptions
	{
		/// <summary>
		/// No option.
		/// </summary>
		None = 0,

		/// <summary>
		/// Shows formulas instead of their values.
		/// </summary>
		ShowFormulaText = 1,

		/// <summary>
		/// Shows grid lines.
		/// </summary>
		ShowGridLines = 2,

		/// <summary>
		/// Shows row and column headers.
		/// </summary>
		ShowRowAndColumnHeaders = 4,

		/// <summary>
		/// Shows zero values.
		/// </summary>
		ZeroValues = 16,

		/// <summary>
		/// Grid lines use the automatic color.
		/// </summary>
		AutomaticGridLineColors = 32,

		/// <summary>
		/// The sheet is right to left.
		/// </summary>
		RightToLeft = 64,

		/// <summary>
		/// Shows outline symbols.
		/// </summary>
		OutlineSymbols = 128,

		/// <summary>
		/// Shows the page break preview.
		/// </summary>
		PageBreakView = 2048
	}
}
