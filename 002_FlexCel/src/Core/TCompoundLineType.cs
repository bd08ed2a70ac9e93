namespace FlexCel.Core
{
	/// <summary>
	/// Number and widths of the parallel lines that make a line. The numbers are those the binary file format stores for the style of a line.
	/// </summary>
	public enum TCompoundLineType
	{
		/// <summary>
		/// One line.
		/// </summary>
		Single = 0,

		/// <summary>
		/// Two lines of the same width.
		/// </summary>
		Double = 1,

		/// <summary>
		/// A thick line and a thin one.
		/// </summary>
		ThickThin = 2,

		/// <summary>
		/// A thin line and a thick one.
		/// </summary>
		ThinThick = 3,

		/// <summary>
		/// Three lines: thin, thick, thin.
		/// </summary>
		Triple = 4
	}
}
