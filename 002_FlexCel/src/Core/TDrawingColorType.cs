using System;

namespace FlexCel.Core
{
	/// <summary>
	/// How a color of a drawing is given.
	/// </summary>
	public enum TDrawingColorType
	{
		/// <summary>
		/// Red, green and blue.
		/// </summary>
		RGB = 0,

		/// <summary>
		/// A theme color.
		/// </summary>
		Theme = 1,

		/// <summary>
		/// A system color.
		/// </summary>
		System = 2
	}
}
