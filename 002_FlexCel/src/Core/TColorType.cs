using System;

namespace FlexCel.Core
{
	/// <summary>
	/// How a color is given.
	/// </summary>
	public enum TColorType
	{
		/// <summary>
		/// Automatic color.
		/// </summary>
		Automatic = 0,

		/// <summary>
		/// Red, green and blue.
		/// </summary>
		RGB = 1,

		/// <summary>
		/// A theme color.
		/// </summary>
		Theme = 2,

		/// <summary>
		/// A color of the palette.
		/// </summary>
		Indexed = 3
	}
}
