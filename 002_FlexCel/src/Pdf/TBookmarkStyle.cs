using System;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Style of the text of a bookmark. The values can be combined.
	/// </summary>
	[Flags]
	public enum TBookmarkStyle
	{
		/// <summary>Plain text.</summary>
		None = 0,

		/// <summary>Italic text.</summary>
		Italic = 1,

		/// <summary>Bold text.</summary>
		Bold = 2
	}
}
