using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Objects left out when exporting a sheet.
	/// </summary>
	[Flags]
	public enum THidePrintObjects
	{
		/// <summary>
		/// Everything is exported.
		/// </summary>
		None = 0,

		/// <summary>
		/// Images and shapes.
		/// </summary>
		Images = 1,

		/// <summary>
		/// Comments.
		/// </summary>
		Comments = 2,

		/// <summary>
		/// Page headers.
		/// </summary>
		Headers = 4,

		/// <summary>
		/// Page footers.
		/// </summary>
		Footers = 8,

		/// <summary>
		/// Hyperlinks.
		/// </summary>
		Hyperlynks = 16,

		/// <summary>
		/// Page breaks.
		/// </summary>
		PageBreaks = 32
	}
}
