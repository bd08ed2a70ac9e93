using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Options of the window of a workbook (the grbit of the WINDOW1 record).
	/// </summary>
	[Flags]
	public enum TSheetWindowOptions
	{
		/// <summary>
		/// No option.
		/// </summary>
		None = 0,

		/// <summary>
		/// The window is hidden.
		/// </summary>
		HideWindow = 1,

		/// <summary>
		/// The window is minimized.
		/// </summary>
		MinimizeWindow = 2,

		/// <summary>
		/// Shows the horizontal scroll bar.
		/// </summary>
		ShowHorizontalScrollBar = 8,

		/// <summary>
		/// Shows the vertical scroll bar.
		/// </summary>
		ShowVerticalScrollBar = 16,

		/// <summary>
		/// Shows the sheet tabs.
		/// </summary>
		ShowSheetTabBar = 32
	}
}
