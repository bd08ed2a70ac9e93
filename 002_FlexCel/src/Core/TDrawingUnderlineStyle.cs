namespace FlexCel.Core
{
	/// <summary>
	/// Underline of the text of a drawing.
	/// </summary>
	public enum TDrawingUnderlineStyle
	{
		/// <summary>
		/// No underline.
		/// </summary>
		None = 0,

		/// <summary>
		/// Only the words are underlined, not the spaces.
		/// </summary>
		Words = 1,

		/// <summary>
		/// A single line.
		/// </summary>
		Single = 2,

		/// <summary>
		/// A double line.
		/// </summary>
		Double = 3,

		/// <summary>
		/// A thick line.
		/// </summary>
		Heavy = 4,

		/// <summary>
		/// A dotted line.
		/// </summary>
		Dotted = 5,

		/// <summary>
		/// A thick dotted line.
		/// </summary>
		DottedHeavy = 6,

		/// <summary>
		/// A dashed line.
		/// </summary>
		Dash = 7,

		/// <summary>
		/// A thick dashed line.
		/// </summary>
		DashHeavy = 8,

		/// <summary>
		/// A line of long dashes.
		/// </summary>
		DashLong = 9,

		/// <summary>
		/// A thick line of long dashes.
		/// </summary>
		DashLongHeavy = 10,

		/// <summary>
		/// A dot-dash line.
		/// </summary>
		DotDash = 11,

		/// <summary>
		/// A thick dot-dash line.
		/// </summary>
		DotDashHeavy = 12,

		/// <summary>
		/// A dot-dot-dash line.
		/// </summary>
		DotDotDash = 13,

		/// <summary>
		/// A thick dot-dot-dash line.
		/// </summary>
		DotDotDashHeavy = 14,

		/// <summary>
		/// A wavy line.
		/// </summary>
		Wavy = 15,

		/// <summary>
		/// A thick wavy line.
		/// </summary>
		WavyHeavy = 16,

		/// <summary>
		/// A double wavy line.
		/// </summary>
		WavyDouble = 17
	}
}
