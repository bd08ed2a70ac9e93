using System;

namespace FlexCel.Core
{
	/// <summary>
	/// How a tiled fill is mirrored.
	/// </summary>
	public enum TFlipMode
	{
		/// <summary>
		/// Not mirrored.
		/// </summary>
		None = 0,

		/// <summary>
		/// Mirrored horizontally.
		/// </summary>
		X = 1,

		/// <summary>
		/// Mirrored vertically.
		/// </summary>
		Y = 2,

		/// <summary>
		/// Mirrored both ways.
		/// </summary>
		XY = 3
	}
}
