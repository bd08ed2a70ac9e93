using System;

namespace FlexCel.Core
{
	/// <summary>
	/// How a sheet shows on the screen.
	/// </summary>
	public enum TSheetViewType
	{
		/// <summary>
		/// Normal view.
		/// </summary>
		Normal = 0,

		/// <summary>
		/// Page break preview.
		/// </summary>
		PageBreakPreview = 1,

		/// <summary>
		/// Page layout view.
		/// </summary>
		PageLayout = 2
	}
}
