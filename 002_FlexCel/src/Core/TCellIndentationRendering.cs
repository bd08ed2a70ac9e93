using System;

namespace FlexCel.Core
{
	/// <summary>
	/// How cell indentation scales when rendering.
	/// </summary>
	public enum TCellIndentationRendering
	{
		/// <summary>
		/// Indentation scales with the print zoom.
		/// </summary>
		ScaleIndentationWithPrintScale = 0,

		/// <summary>
		/// Indentation keeps its size.
		/// </summary>
		DontScaleIndentationWithPrintScale = 1,

		/// <summary>
		/// Indentation keeps its size unless headings print.
		/// </summary>
		DontScaleIndentationWithPrintScaleExceptWhenPrintHeadings = 2
	}
}
